/*
 * Launcher activity that, once created, hands the display's density and full pixel size to Utils,
 * which gives the screen in dp, e.g. 1080 px at 2.625 is 411.
 */
using Android.App;
using Android.OS;
using ObriRix.Code;

namespace ObriRix
{
    [Activity(Label = "ObriRix", MainLauncher = true)]
    public class MainActivity : Code.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var metrics = Resources.DisplayMetrics;
            Utils.ScreenDensity = metrics.Density;
            Utils.ScreenFullWidth = metrics.WidthPixels;
            Utils.ScreenFullHeight = metrics.HeightPixels;
        }
    }
}
