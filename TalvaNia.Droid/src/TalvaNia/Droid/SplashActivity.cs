/*
 * Launcher activity whose only work is to start MainActivity from OnCreate, so control goes
 * straight on to the activity that starts Forms.
 */
using Android.App;
using Android.OS;

namespace TalvaNia.Droid
{
    /// <summary>
    /// Launcher: opens MainActivity, where Forms starts.
    /// </summary>
    [Activity(Label = "TalvaNia", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            StartActivity(typeof(MainActivity));
        }
    }
}
