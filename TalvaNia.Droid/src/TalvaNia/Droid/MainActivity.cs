/*
 * Android activity that hosts the Xamarin.Forms app. OnCreate sets the tab and toolbar layouts and
 * zeroes the Forms status-bar height. It then initializes the Popup plugin and Forms, and passes
 * any extras from a tapped notification to PushNotificationHelper before loading App. OnStart
 * colours the status bar from a theme attribute.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Rg.Plugins.Popup;
using TalvaNia.Helpers;

namespace TalvaNia.Droid
{
    [Activity(Label = "TalvaNia", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // set the custom theme
            TabLayoutResource = Resource.Layout.tab_layout;
            // Both layouts are assigned before base.OnCreate because FormsAppCompatActivity reads
            // them while it is being created.
            ToolbarResource = Resource.Layout.toolbar;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // The private field is looked up under two names. If neither is found, field stays
                // null and the step is skipped.
                var field = typeof(Xamarin.Forms.Platform.Android.FormsAppCompatActivity).GetField("statusBarHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (field == null)
                {
                    field = typeof(Xamarin.Forms.Platform.Android.FormsAppCompatActivity).GetField("_statusBarHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                }

                field?.SetValue(this, 0);
            }

            base.OnCreate(bundle);

            Rg.Plugins.Popup.Popup.Init(this, bundle);
            Xamarin.Forms.Forms.Init(this, bundle);

            // Opened from a tapped notification: its data is kept for the next sign-in.
            if (Intent.Extras != null)
            {
                // Maps every extra key to its string value. GetString yields null for an extra
                // that is not a string.
                PushNotificationHelper.OnNotificationClick(Intent.Extras.KeySet().ToDictionary(chave => chave, chave => Intent.Extras.GetString(chave)));
            }

            LoadApplication(new App());

            Window.SetSoftInputMode(SoftInput.AdjustResize);

            // Clears any earlier hide or fullscreen flags, so the status bar is shown.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.Visible;
        }

        protected override void OnStart()
        {
            base.OnStart();

            TypedValue typedValue = new TypedValue();
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // ResolveAttribute returns false when the theme lacks colorStatusBars, which
                // leaves the bar colour unchanged. Otherwise typedValue.Data holds the ARGB
                // colour.
                if (Theme.ResolveAttribute(Resource.Attribute.colorStatusBars, typedValue, true))
                {
                    Window.SetStatusBarColor(new Color(typedValue.Data));
                }
            }
        }
    }
}
