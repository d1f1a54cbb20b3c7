/*
 * Handles Firebase Cloud Messaging events as two Android services, each started by the intent
 * filter action on its class. On token refresh, the current instance ID token is handed to the
 * shared DroidManager for saving. Each incoming message is wrapped in a NotificationObject and
 * shown through it.
 */
using System;

using Android.App;
using Android.Content;
using Firebase.Iid;
using Firebase.Messaging;

namespace ObriRix
{
    public class FirebaseNotifications
    {
        [Service]
        [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
        public class FirebaseInstanceIdService : Firebase.Iid.FirebaseInstanceIdService
        {
            public override void OnTokenRefresh()
            {
                // Get the new token
                string Token = FirebaseInstanceId.Instance.Token;

                // The token is read from FirebaseInstanceId inside this callback and passed
                // straight on; nothing here keeps a copy.
                var manager = DroidManager.GetManager();
                manager.SaveFireBaseToken(Token);
            }

        }

        [Service]
        [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
        public class FirebaseMessagingService : Firebase.Messaging.FirebaseMessagingService
        {
            public override  void OnMessageReceived(RemoteMessage message)
            {
                // Any exception from wrapping or showing the message is caught here, so it does
                // not leave the service callback.
                try
                {
                    var notificationObject = new NotificationObject(message);

                    notificationObject.Notify(this);
                }
                catch (System.Exception)
                {
                }
            }
        }
 
    }
}
