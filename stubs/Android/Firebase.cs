// Stand-in for Firebase Cloud Messaging on the stand-in device: the instance id and its token, the
// services the push service calls, and the messages it delivers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Android.App;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        string token;

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        // Made for this install when first read, and made anew once the instance id is deleted.
        public string Token => token ??= Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));

        public void DeleteInstanceId() => token = null;
    }

    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage
    {
        readonly IDictionary<string, string> bundle;

        // Made from the keys the push arrives with.
        public RemoteMessage(IDictionary<string, string> bundle)
        {
            this.bundle = bundle;
        }

        public string MessageId => Get("google.message_id");
        public string CollapseKey => Get("collapse_key");

        // The sender's own entries, without the keys the push service adds.
        public IDictionary<string, string> Data => bundle
            .Where(e => !e.Key.StartsWith("google.") && !e.Key.StartsWith("gcm.") && e.Key != "collapse_key" && e.Key != "from")
            .ToDictionary(e => e.Key, e => e.Value);

        // Null for a message that carries no notification.
        public Notification GetNotification()
        {
            return bundle.Keys.Any(k => k.StartsWith("gcm.notification.")) ? new Notification(Get("gcm.notification.title"), Get("gcm.notification.body")) : null;
        }

        string Get(string key) => bundle.TryGetValue(key, out var value) ? value : null;

        public class Notification
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}
