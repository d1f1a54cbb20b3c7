namespace ObriRix.Code
{
    /// <summary>
    /// Base activity of the app; Active is the activity in the foreground, null while none is.
    /// </summary>
    public class Activity : Android.App.Activity
    {
        public static Activity Active { get; private set; }

        protected override void OnResume()
        {
            base.OnResume();
            Active = this;
        }

        protected override void OnPause()
        {
            base.OnPause();
            Active = null;
        }
    }
}
