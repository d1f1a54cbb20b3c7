using Android.Content;

namespace ObriRix
{
    /// <summary>
    /// The app's one manager: keeps the last context and the Firebase token.
    /// </summary>
    public class DroidManager
    {
        private static readonly DroidManager Manager = new DroidManager();

        public static Context Context { get; set; }

        public string FireBaseToken { get; private set; }

        public static DroidManager GetManager()
        {
            return Manager;
        }

        public void SaveFireBaseToken(string token)
        {
            FireBaseToken = token;
        }
    }
}
