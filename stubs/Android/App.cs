// Stand-in for Android.App on the stand-in device: activities, services, pending intents, the
// notification shade and dialogs on screen, printed to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Activity : Context
    {
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        // Runs at once: the host calls into the app on its UI thread.
        public void RunOnUiThread(Action action) => action();

        // The host moves the activity through its lifecycle with these, as Android's Instrumentation does.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }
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
        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        None = 0
    }

    public class Notification
    {
        public string Title { get; private set; }
        public string Text { get; private set; }
        public PendingIntent ContentIntent { get; private set; }

        public class Style
        {
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text) => this;
        }

        // Defaults, style and icons only change how the device draws the notification.
        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetStyle(Style style) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Notification Build() => notification;
        }
    }

    public class NotificationManager
    {
        internal static readonly NotificationManager Device = new NotificationManager();

        // The notifications in the device's shade, by id.
        public Dictionary<int, Notification> Posted { get; } = new Dictionary<int, Notification>();

        public void Notify(int id, Notification notification)
        {
            Posted[id] = notification;
            Console.WriteLine($"[notification {id}] {notification.Title}: {notification.Text} (tap opens {notification.ContentIntent?.Intent.Component.Name})");
        }
    }

    public class AlertDialog
    {
        static readonly List<AlertDialog> Shown = new List<AlertDialog>();

        // The dialog on top of the screen, null while none is shown.
        public static AlertDialog Showing => Shown.LastOrDefault();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public Button Button { get; private set; }
        public event EventHandler DismissEvent;

        public void SetTitle(string title) => Title = title;
        public void SetMessage(string message) => Message = message;

        public void SetButton(string text, EventHandler handler)
        {
            Button = new Button { Text = text };
            Button.Click += handler;
        }

        public void Show()
        {
            Shown.Add(this);
            Console.WriteLine($"[dialog] {Title}: {Message} [{Button?.Text}]");
        }

        public void Dismiss()
        {
            Shown.Remove(this);
            Console.WriteLine("[dialog dismissed]");
            // Android tells the listeners later, on the UI thread's queue.
            SynchronizationContext.Current.Post(_ => DismissEvent?.Invoke(this, EventArgs.Empty), null);
        }

        // The back key, or a tap beside the dialog, closes it without OK.
        public void Cancel() => Dismiss();

        public class Builder
        {
            public Builder(Context context)
            {
            }

            public AlertDialog Create() => new AlertDialog();
        }
    }
}
