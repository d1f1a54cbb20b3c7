using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Widget;
using Firebase.Iid;
using Firebase.Messaging;
using NorleRa.Objects;
using ObriRix;
using ObriRix.Code;
using ObriRix.Code.Adapters;
using Xamarin.Essentials;
using Xunit;

// The app keeps its state in statics (the foreground activity, the screen, the device), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObriRix.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Creating and resuming records the screen in Utils and makes this the foreground
        /// Activity.Active; foreground false pauses it again so Active is null when a push arrives.
        /// </summary>
        static MainActivity Launch(bool foreground = true)
        {
            var activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformResume();
            if (!foreground)
                activity.PerformPause();
            return activity;
        }

        // Delivers a push as the push service does and runs the UI thread until the app has handled it.
        static RemoteMessage Push(string title, string body)
        {
            // A fresh Looper becomes the current SynchronizationContext, so the app's async
            // continuations and any dialog DismissEvent are queued on it and run by Loop.
            var looper = new Looper();
            SynchronizationContext.SetSynchronizationContext(looper);
            var message = new RemoteMessage(new Dictionary<string, string>
            {
                ["gcm.notification.title"] = title,
                ["gcm.notification.body"] = body,
                ["google.message_id"] = "0:" + title
            });
            new FirebaseNotifications.FirebaseMessagingService().OnMessageReceived(message);
            // Loop returns once no async method is pending and the queue is empty, or after five
            // seconds at most.
            looper.Loop(TimeSpan.FromSeconds(5));
            return message;
        }

        static Notification Posted(string title)
        {
            // Every context reaches the device's one NotificationManager, so a fresh,
            // never-created MainActivity is enough to read the shade.
            var manager = (NotificationManager)new MainActivity().GetSystemService(Android.Content.Context.NotificationService);
            // Single throws when no notification or more than one has this title, so titles must
            // differ across all tests.
            return manager.Posted.Values.Single(n => n.Title == title);
        }

        static string Output(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            // Console.Out is put back in finally even when the action throws, so later tests still
            // print to the real output.
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void PushInForegroundPostsNotificationAndShowsDialogUntilOk()
        {
            Launch();
            var message = Push("Table 4", "Two soups");

            // A tap must open MainActivity as a new task on a cleared stack, carrying the
            // RemoteMessage itself under the app's extras key.
            var intent = Posted("Table 4").ContentIntent.Intent;
            Assert.Equal("Two soups", Posted("Table 4").Text);
            Assert.Equal(typeof(MainActivity), intent.Component);
            Assert.Equal(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.ClearTask, intent.Flags);
            Assert.Same(message, intent.Extras[NotificationObject.UniversalKey]);

            // In the foreground the push also shows a dialog with its title and body and starts
            // vibration.
            var dialog = AlertDialog.Showing;
            Assert.Equal(("Table 4", "Two soups"), (dialog.Title, dialog.Message));
            Assert.True(Vibration.IsVibrating);

            // No Loop runs after this click, so the asserts below must hold before the queued
            // DismissEvent is handled.
            dialog.Button.PerformClick();
            Assert.Null(AlertDialog.Showing);
            Assert.False(Vibration.IsVibrating);
        }

        [Fact]
        public void PushInBackgroundPostsNotificationOnly()
        {
            // Paused, so Activity.Active is null: the push still posts a notification but brings
            // no dialog and no vibration.
            Launch(foreground: false);
            Push("Table 5", "Bill");

            Assert.Equal("Bill", Posted("Table 5").Text);
            Assert.Null(AlertDialog.Showing);
            Assert.False(Vibration.IsVibrating);
        }

        [Fact]
        public void TwoPushesStandAsTwoNotifications()
        {
            Launch(foreground: false);
            Push("Table 6", "Water");
            Push("Table 7", "Wine");

            // Both are found only if each push got its own notification id, since Notify replaces
            // an entry that reuses an id.
            Assert.NotSame(Posted("Table 6"), Posted("Table 7"));
        }

        [Fact]
        public void UnravelBundleListsTheDataSorted()
        {
            var message = new RemoteMessage(new Dictionary<string, string>
            {
                ["gcm.notification.title"] = "Table 4",
                ["order"] = "12",
                ["clientId"] = "7"
            });

            // Data drops the gcm. key, leaving clientId and order listed by key, each on its own
            // line at the given indent, with the braces one tab further out.
            Assert.Equal("\t{\n\t\tclientId = 7\n\t\torder = 12\n\t}", NotificationObject.UnravelBundle(message, "\t\t"));
            // A null message gives an empty string.
            Assert.Equal("", NotificationObject.UnravelBundle(null, "\t"));
        }

        [Fact]
        public void TokenRefreshSavesTheNewToken()
        {
            // Reading first makes sure a token exists, so deleting the instance id makes the next
            // read a new random token.
            var old = FirebaseInstanceId.Instance.Token;
            FirebaseInstanceId.Instance.DeleteInstanceId();
            // The refresh must store in DroidManager the token the instance id now gives.
            new FirebaseNotifications.FirebaseInstanceIdService().OnTokenRefresh();

            Assert.NotEqual(old, DroidManager.GetManager().FireBaseToken);
            Assert.Equal(FirebaseInstanceId.Instance.Token, DroidManager.GetManager().FireBaseToken);
        }

        [Fact]
        public void OrderPreviewRowsShowAndChangeQuantities()
        {
            var items = new List<ProductOrder>
            {
                new ProductOrder { Product = new Product { Name = "Soup" }, Quantity = 1 },
                new ProductOrder { Product = new Product { Name = "Bread" }, Quantity = 1 }
            };
            var adapter = new OrderPreviewAdapter(Launch(), items);
            var rows = Enumerable.Range(0, adapter.Count).Select(i => adapter.GetView(i, null, null)).ToList();
            var quantity = rows.Select(r => r.FindViewById<EditText>(Resource.Id.orderEntryQ)).ToList();
            var name = rows[1].FindViewById<TextView>(Resource.Id.orderEntryName);

            Assert.Equal(("Bread", "1"), (name.Text, quantity[1].Text));
            Assert.Equal((108, 648), (quantity[1].Width, name.Width));

            rows[0].FindViewById<Button>(Resource.Id.orderEntryPlus).PerformClick();
            // One plus click raises both the item's Quantity and the field's text from 1 to 2.
            Assert.Equal((2, "2"), (items[0].Quantity, quantity[0].Text));

            rows[1].FindViewById<Button>(Resource.Id.orderEntryMinus).PerformClick();
            rows[1].FindViewById<Button>(Resource.Id.orderEntryMinus).PerformClick();
            // From 1, two minus clicks end at 0: the quantity does not go below zero.
            Assert.Equal((0, "0"), (items[1].Quantity, quantity[1].Text));

            quantity[1].Text = "7";
            quantity[1].Text = "";
            quantity[1].Text = "x";
            // Typing 7 sets the quantity; an empty or non-numeric text leaves the last number, 7,
            // in place.
            Assert.Equal(7, items[1].Quantity);
        }

        [Fact]
        public void ScreenKeepsFirstValuesAndConvertsToDp()
        {
            Utils.ScreenDensity = 2.625;
            Utils.ScreenFullWidth = 1080;
            Utils.ScreenDensity = 3;
            Utils.ScreenFullWidth = 720;

            // The second density and width are ignored: ScreenWidth stays 1080 / 2.625 = 411.4,
            // shown as 411, not 720 / 3 = 240.
            Assert.Equal(411, Utils.ScreenWidth);
        }

        [Fact]
        public void LogDebugWritesOneFormattedLine()
        {
            var output = Output(() => Utils.LogDebug("{0} x {1}", 2, "soups"));

            // One line with priority D, tag DroidApp, a time to the millisecond and the message
            // formatted with its arguments.
            Assert.Matches(new Regex(@"^D/DroidApp: \d\d:\d\d:\d\d\.\d{3} 2 x soups$", RegexOptions.Multiline), output);
            Assert.Single(Regex.Matches(output, "soups"));
        }

        [Fact]
        public void LogExceptionKeepsTheAppsFrames()
        {
            // Null items make Count throw, giving an exception whose trace starts inside the
            // adapter.
            var exception = Assert.ThrowsAny<Exception>(() => new OrderPreviewAdapter(null, null).Count);

            // The logged trace must still name the adapter's own frame.
            Assert.Contains("at ObriRix.Code.Adapters.OrderPreviewAdapter.get_Count", Output(() => Utils.LogException(exception)));
        }

        [Fact]
        public void TableTotalSumsLines()
        {
            Assert.Equal(4.5, new TableDetails { Lines = new List<RequestLine> { new RequestLine { Value = 1.5 }, new RequestLine { Value = 3 } } }.Total);
            Assert.Equal(0, new TableDetails { Lines = new List<RequestLine>() }.Total);
            // Total sums the line values, gives 0 for no lines and -1 when Lines is unset.
            Assert.Equal(-1, new TableDetails().Total);
        }
    }
}
