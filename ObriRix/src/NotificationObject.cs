/*
 * Wraps one Firebase RemoteMessage and turns it into a system notification plus an in-app alert
 * dialog with vibration and sound. Collapse key, message id and the notification payload are read
 * from the message lazily and cached in fields on first use. Notify posts the notification, whose
 * tap reopens MainActivity with the message as an extra under UniversalKey, and then calls
 * ShowNotificationDialog, which only acts while an activity is active. Notification ids come from
 * one static counter shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using Android.Content;
using Android.OS;
using Firebase.Messaging;

using Android.Media;
using System.Runtime.CompilerServices;
using Android.Graphics;
using Android.App;
using System.Threading.Tasks;
using System.Net.Http;
using ObriRix.Code;
using Xamarin.Essentials;

namespace ObriRix
{
    public class NotificationObject
    {
        /// <summary>
        /// Keys a message's data may carry; the "gcm.notification." constants are the prefixed
        /// forms of the same title, body, e and sound keys.
        /// </summary>
        const string BundleKeySentTime = "google.sent_time";
        const string BundleKeyCollapseKey = "collapse_key";
        const string BundleKeyNotification = "notification";
        const string BundleKeyNotificationTitle = "title";
        const string BundleKeyNotificationBody = "body";
        const string BundleKeyNotificationE = "e";
        const string BundleKeyNotificationSound = "sound";
        const string BundleKeyNotificationSound2 = "sound2";
        const string BundleKeyMessageId = "google.message_id";
        const string BundleKeyClientId = "clientId";
        const string BundleKeyOrder = "order";
        const string BundleKeyReservation = "reservation";
        const string BundleKeyCancelReason = "CancelReason";

        const string BundleKeyGCMNotificationTitle = "gcm.notification.title";
        const string BundleKeyGCMNotificationBody = "gcm.notification.body";
        const string BundleKeyGCMNotificationE = "gcm.notification.e";
        const string BundleKeyGCMNotificationSound = "gcm.notification.sound";
        const string BundleKeyGCMNotificationSound2 = "gcm.notification.sound2";
        const string BundleKeyGCMNotificationFrom = "from";

        /// <summary>
        /// Extra name under which Notify puts the RemoteMessage into the intent that starts
        /// MainActivity.
        /// </summary>
        public const string UniversalKey = "NotificationBundle";

        private DateTime _sentDate;
        private string _collapseKey;
        private string _messageId;
        private int _notificationId;
        /// <summary>
        /// Shared by every instance and changed only through Interlocked.Increment, so objects read
        /// on different threads still get distinct ids: the first object read gets 1, the next gets
        /// 2.
        /// </summary>
        private static int _lastNotificationId;
        private static NotificationObject PendingNotification { get; set; } = null;

        /// <summary>
        /// May be null, as NotifyDecoy builds one without a message; every lazy getter checks for
        /// that before reading it.
        /// </summary>
        public RemoteMessage Bundle { get; private set; }
        public int NotificationInternalId
        {
            get
            {
                // Each object takes the next non-zero id the first time it is read, so every
                // message stands as its own notification.
                if (_notificationId == 0)
                    _notificationId = System.Threading.Interlocked.Increment(ref _lastNotificationId);

                return _notificationId;
            }
        }

        public string CollapseKey
        {
            get
            {
                // The message is asked only while the field is blank, so a value already set in
                // the field, as NotifyDecoy does, takes precedence over the message.
                if (String.IsNullOrWhiteSpace(_collapseKey) && Bundle != null)
                    _collapseKey = Bundle.CollapseKey;

                return _collapseKey;
            }
        }

        public string MessageId
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_messageId) && Bundle != null)
                    _messageId = Bundle.MessageId;

                return _messageId;
            }
        }

        private RemoteMessage.Notification _notification;
        public RemoteMessage.Notification Notification
        {
            get
            {
                // When the message has no notification payload this stays null and is asked again
                // on each read, and the title and body getters then return null.
                if (_notification == null && Bundle != null)
                    _notification = Bundle.GetNotification();

                return _notification;
            }
        }

        public string NotificationTitle
        {
            get
            {
                return Notification?.Title;
            }
        }

        public string NotificationBody
        {
            get
            {
                return Notification?.Body;
            }
        }



        /// <summary>
        /// With the default single tab the braces get no indent and each entry one tab.
        /// </summary>
        public string UnravelBundle()
        {
            return UnravelBundle(Bundle, "\t");
        }

        /// <summary>
        /// Returns an empty string for a null message; otherwise one "key = value" line for each
        /// data entry, sorted, between braces outdented by one character.
        /// </summary>
        public static string UnravelBundle(RemoteMessage bundle, string indent)
        {
            if (bundle == null) return "";

            var ret = new List<string>();
            foreach (var entry in bundle.Data)
                ret.Add(indent + entry.Key + " = " + entry.Value);

            // Example: with indent "\t\t" the braces get "\t"; with "\t" or "" they get none. Data
            // {b=2, a=1} with "\t" gives "{", "\ta = 1", "\tb = 2", "}".
            string NewIndent = indent.Length > 1 ? indent.Remove(0, 1) : "";
            // Sorting happens before the braces are added, so they stay first and last; since
            // every line shares the indent, the order is by key.
            ret.Sort();

            ret.Insert(0, NewIndent + "{");
            ret.Add(NewIndent + "}");

            return String.Join("\n", ret);
        }

        /// <summary>
        /// Plays the bundled alert sound from the app assets; the caller owns the returned player
        /// and must stop and release it.
        /// </summary>
        public static MediaPlayer StartPlayer(Context context)
        {
            MediaPlayer mediaPlayer = new MediaPlayer();
            var assetfd = context.Assets.OpenFd("MorseCode.mp3");
            if (assetfd != null)
            {
                mediaPlayer.Reset();
                // The player is given the asset's offset and length within its file, and the
                // descriptor can be closed as soon as SetDataSource returns.
                mediaPlayer.SetDataSource(assetfd.FileDescriptor,
                    assetfd.StartOffset,
                    assetfd.Length);
                assetfd.Close();


                // Prepare is synchronous and blocks the calling thread until the player is ready,
                // so Start plays at once.
                mediaPlayer.Prepare();
                mediaPlayer.Start();
            }

            return mediaPlayer;
        }

        /// <summary>
        /// Shows the notification dialog.
        /// Vibrates until the dialog's OK button is pressed and plays the alert sound until the dialog closes.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="notificationTitle">Notification title.</param>
        /// <param name="notificationText">Notification text.</param>
        public static  void ShowNotificationDialog(Context context, string notificationTitle, string notificationText)
        {

            // Without an active activity there is nothing to host the dialog, so the method
            // returns before any vibration or sound starts.
            var cActivity = Code.Activity.Active;
            if (cActivity == null) return;

                    // Vibration and sound start before the dialog is posted to the UI thread; the
                    // OK button stops both, and the dialog's closing releases the player.
                    Vibration.Vibrate(TimeSpan.FromSeconds(20));

                    MediaPlayer player = NotificationObject.StartPlayer(context);

            cActivity.RunOnUiThread(() => {

                AlertDialog.Builder alertDiag = new AlertDialog.Builder(cActivity);
                // The dialog is created first and then given its title, message and button
                // directly, not through the builder.
                var alert = alertDiag.Create();
                alert.SetTitle(notificationTitle);
                alert.SetMessage(notificationText);


                // This is NotificationObject.StartPlayer(context) player !!!
                alert.SetButton("OK", (c, ev) =>
                {
                    // Without this press the vibration runs its full 20 seconds.
                    Vibration.Cancel();

                    alert.Dismiss();
                    player.Stop();
                });
                // Release is tied to dismissal, so it also runs when the dialog closes by back
                // press or outside touch, where Stop is never called.
                alert.DismissEvent += (d, ev) => player.Release();

                alert.Show();

            });
        }

        /// <summary>
        /// Forwards to the instance method.
        /// </summary>
        public static void Notify(Context context, NotificationObject notificationObject, bool verifyUserId = true)
        {
            notificationObject.Notify(context);
        }

        public async void Notify(Context context, bool verifyUserId = true)
        {
            // The await returns control to the caller at once; everything below runs as the
            // continuation.
            await  Task.Delay(10);
            DroidManager.Context = context;

            // NewTask with ClearTask starts MainActivity in a fresh task in place of any existing
            // activities, carrying the whole message as the extra.
            var intentDone = new Intent(context, typeof(MainActivity))
                .PutExtra(UniversalKey, Bundle)
                .SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

            // OneShot lets the pending intent be sent only once.
            var pending = PendingIntent.GetActivity(context, 0, intentDone, PendingIntentFlags.OneShot);

            //The Notification IconLarge Should Be 128 X 128
            //The Notification IconSmall Should Be 72 X 72
            int notify_icon = Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M ? Resource.Drawable.icon128 : Resource.Drawable.icon128;
            // With no defaults the system adds no sound, vibration or lights of its own; those
            // come from ShowNotificationDialog instead.
            var notification = new Notification.Builder(context)
                .SetDefaults(NotificationDefaults.None)
                .SetContentIntent(pending)
                .SetContentTitle(NotificationTitle)
                .SetContentText(NotificationBody)
                .SetStyle(new Notification.BigTextStyle().BigText(NotificationBody))
                .SetSmallIcon(notify_icon)
                .SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.icon128))
                .Build();



            var manager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            // Each object has its own id, so a new message never replaces an earlier notification;
            // notifying the same object again replaces its own.
            manager.Notify(NotificationInternalId, notification);

            // The dialog follows the posted notification and uses the same title and body.
            NotificationObject.ShowNotificationDialog(context, NotificationTitle, NotificationBody);



        }

        /// <summary>
        /// Builds an object with no message, so Bundle, title, body and the launch extra are null.
        /// The initializer sets the private fields directly, so CollapseKey returns "_collapseKey"
        /// and MessageId returns "_messageId".
        /// </summary>
        public static void NotifyDecoy(Context context, long orderId = 0, long reservationId = 0)
        {
            var notification = new NotificationObject(null)
            {
                _sentDate = DateTime.Now,
                _collapseKey = "_collapseKey",
                _messageId = "_messageId"
            };

            notification.Notify(context);
        }



        /// <summary>
        /// Only stores the message; every derived value is read from it on demand.
        /// </summary>
        public NotificationObject(RemoteMessage bundle)
        {
            Bundle = bundle;
        }
    }
}
