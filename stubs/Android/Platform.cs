// Stand-in for the rest of Android (Mono.Android) that the Android head uses: the main looper,
// build version, window, theme values, colours, sounds, uris, runtime attributes and widgets.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public ICollection<string> KeySet() => _strings.Keys;

        public string GetString(string key) => _strings.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// Internal here, so only Intent.PutExtra fills a Bundle, where Android's PutString is
        /// public.
        /// </summary>
        internal void PutString(string key, string value) => _strings[key] = value;
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at P (28) in this stub, where Android reports the device's own API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    /// <summary>
    /// The main thread's message queue: everything the app posts to the main thread runs here, one
    /// message at a time.
    /// </summary>
    public sealed class Looper
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        Thread _thread;

        public static Looper MainLooper { get; private set; }
        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        public static void Prepare()
        {
            // Each call replaces MainLooper with one for the calling thread, where Android's
            // Prepare gives that thread its own looper and throws if it already has one.
            MainLooper = new Looper { _thread = Thread.CurrentThread };
            SynchronizationContext.SetSynchronizationContext(new MainContext());
        }

        public void Post(Action action)
        {
            try
            {
                _queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // The looper has quit: the app is gone.
            }
        }

        /// <summary>
        /// Runs the messages until Quit; idle runs each time the queue is empty.
        /// </summary>
        public static void Loop(Action idle)
        {
            foreach (var action in MainLooper._queue.GetConsumingEnumerable())
            {
                action();
                if (MainLooper._queue.Count == 0)
                    idle();
            }
        }

        public void Quit()
        {
            _queue.CompleteAdding();
        }

        class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        AdjustResize = 0x10
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window
    {
        public View DecorView { get; } = new View();
        public SoftInput SoftInputMode { get; private set; }
        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}

namespace Android.Util
{
    public class TypedValue
    {
        public int Data { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public static Color Green => new Color(unchecked((int)0xFF00FF00));

        public static explicit operator int(Color color) => color._argb;
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _uri;

        internal Uri(string uri)
        {
            _uri = uri;
        }

        public override string ToString() => _uri;
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            return new Android.Net.Uri("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public static class ResourceIdManager
    {
        // Resource ids are compiled into Resource.Designer.cs and need no update here.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Widget
{
    public class LinearLayout : Android.Views.View
    {
    }

    public class FrameLayout : Android.Views.View
    {
    }
}

namespace Android.Support.V4.Widget
{
    public class Space : Android.Views.View
    {
    }
}

namespace Android.Support.V7.Widget
{
    public class FitWindowsLinearLayout : Android.Widget.LinearLayout
    {
    }

    public class FitWindowsFrameLayout : Android.Widget.FrameLayout
    {
    }

    public class AlertDialogLayout : Android.Widget.LinearLayout
    {
    }

    public class DialogTitle : Android.Views.View
    {
    }

    public class ButtonBarLayout : Android.Widget.LinearLayout
    {
    }
}

namespace Android.Support.V4.App
{
    public class NotificationCompat
    {
        public class Builder
        {
            readonly Android.App.Notification _notification = new Android.App.Notification();

            public Builder(Android.Content.Context context)
            {
            }

            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }
            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            /// <summary>
            /// Only the colour is kept; the on and off times that Android uses to blink the light
            /// are dropped.
            /// </summary>
            public Builder SetLights(int argb, int onMs, int offMs) { _notification.LightColor = argb; return this; }
            public Builder SetSound(Android.Net.Uri sound) { _notification.Sound = sound; return this; }
            public Android.App.Notification Build() => _notification;
        }
    }
}
