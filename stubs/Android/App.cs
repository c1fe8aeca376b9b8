// Stand-in for Android's app model (Mono.Android: Android.App, Android.Content): activities and
// services, started here as Android starts them from the manifest, and the notification list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        public object GetSystemService(string name)
        {
            // In this stub only the notification name gives a service and any other name gives
            // null, where Android returns the matching system service.
            return name == NotificationService ? Android.App.NotificationManager.Instance : null;
        }

        public void StartActivity(Type type)
        {
            Android.App.ActivityThread.StartActivity(new Intent(this, type));
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000
    }

    public class Intent
    {
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// The extras put in the intent, or null when none were.
        /// </summary>
        public Bundle Extras { get; private set; }

        /// <summary>
        /// The context is ignored here; Android takes the app's package from it to build the
        /// component.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            if (Extras == null)
                Extras = new Bundle();
            Extras.PutString(name, value);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public class Theme
        {
            // Theme attributes are not resolved here, so the default look stays.
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
            {
                return false;
            }
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public string[] Actions { get; }

        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; internal set; }
        public Window Window { get; } = new Window();
        public Android.Content.Res.Resources.Theme Theme { get; } = new Android.Content.Res.Resources.Theme();
        public bool Stopped { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        internal void Create() => OnCreate(null);
        internal void Start() { Stopped = false; OnStart(); }
        internal void Stop() { Stopped = true; OnStop(); }
    }

    public class Service : Context
    {
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000
    }

    public class PendingIntent
    {
        Intent _intent;
        PendingIntentFlags _flags;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // The request code is ignored in this stub, so intents that differ only in it are not
            // told apart as Android does.
            return new PendingIntent { _intent = intent, _flags = flags };
        }

        public void Send()
        {
            if (_intent == null)
                return;
            ActivityThread.StartActivity(_intent);
            // A second Send of a one-shot intent does nothing here, where Android throws
            // PendingIntent.CanceledException.
            if (_flags.HasFlag(PendingIntentFlags.OneShot))
                _intent = null;
        }
    }

    public class Notification
    {
        public int SmallIcon { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public int LightColor { get; internal set; }
        public Android.Net.Uri Sound { get; internal set; }
    }

    public class NotificationManager
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        readonly List<KeyValuePair<int, Notification>> _shown = new List<KeyValuePair<int, Notification>>();

        /// <summary>
        /// What the notification shade shows, newest last.
        /// </summary>
        public static IReadOnlyList<KeyValuePair<int, Notification>> Shown
        {
            get { lock (Instance._shown) return Instance._shown.ToArray(); }
        }

        public void Notify(int id, Notification notification)
        {
            lock (_shown)
            {
                _shown.RemoveAll(n => n.Key == id);
                _shown.Add(new KeyValuePair<int, Notification>(id, notification));
            }
        }

        /// <summary>
        /// Static here, where Android's NotificationManager.Cancel is an instance method.
        /// </summary>
        public static void Cancel(int id)
        {
            lock (Instance._shown) Instance._shown.RemoveAll(n => n.Key == id);
        }
    }

    /// <summary>
    /// Starts the app's activities and services from their attributes, as Android does from the
    /// manifest, all on the main looper.
    /// </summary>
    public static class ActivityThread
    {
        static readonly List<Activity> _activities = new List<Activity>();
        static Assembly _app;

        public static Activity Foreground => _activities.LastOrDefault();

        /// <summary>
        /// Starts the app: Firebase issues its token at the first start, then the launcher activity
        /// opens.
        /// </summary>
        public static void Main(Assembly app)
        {
            _app = app;
            if (Firebase.Iid.FirebaseInstanceId.Instance.Token == null)
            {
                Firebase.Iid.FirebaseInstanceId.Instance.Issue();
                StartServices("com.google.firebase.INSTANCE_ID_EVENT", s => ((Firebase.Iid.FirebaseInstanceIdService)s).OnTokenRefresh());
            }
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            StartActivity(new Intent(null, launcher));
        }

        public static void StartActivity(Intent intent)
        {
            // Activities are matched by type; without ClearTop the running one is reused, where
            // Android's standard launch mode would create another instance.
            var running = _activities.FirstOrDefault(a => a.GetType() == intent.Component);
            if (running != null && intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                // In the default launch mode ClearTop finishes the running activity and those above
                // it; the activity is created again with the new intent.
                var at = _activities.IndexOf(running);
                foreach (var above in _activities.Skip(at).Where(a => !a.Stopped))
                    above.Stop();
                _activities.RemoveRange(at, _activities.Count - at);
            }
            else if (running != null)
            {
                // The running activity comes forward instead of being created again.
                _activities.Remove(running);
                _activities.Add(running);
                if (running.Stopped)
                    running.Start();
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            // The activity now covered keeps running in this stub; Android stops it once the new
            // activity shows.
            _activities.Add(activity);
            activity.Create();
            activity.Start();
        }

        /// <summary>
        /// The user leaves the app (home) or comes back to it.
        /// </summary>
        public static void MoveToBackground()
        {
            if (Foreground != null && !Foreground.Stopped)
                Foreground.Stop();
        }

        public static void MoveToForeground()
        {
            if (Foreground != null && Foreground.Stopped)
                Foreground.Start();
        }

        /// <summary>
        /// Hands an event to each service whose intent filter takes the action.
        /// </summary>
        public static void StartServices(string action, Action<Service> handle)
        {
            foreach (var type in _app.GetTypes().Where(t => t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action))))
            {
                handle((Service)Activator.CreateInstance(type));
            }
        }
    }
}
