// Stand-in for the Android device: it launches MainActivity, delivers pushes and token changes as the
// push service does, and takes the user's taps as commands from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Firebase.Iid;
using Firebase.Messaging;
using NorleRa.Objects;
using ObriRix;
using ObriRix.Code;
using ObriRix.Code.Adapters;

var looper = new Looper();
SynchronizationContext.SetSynchronizationContext(looper);
// The activity is made directly and only created and resumed; Android would also call OnStart
// between them.
var activity = new MainActivity();
activity.PerformCreate(null);
activity.PerformResume();
Console.WriteLine($"MainActivity is on a {Utils.ScreenWidth} x {Utils.ScreenHeight} dp screen");

var messaging = new FirebaseNotifications.FirebaseMessagingService();
var instanceId = new FirebaseNotifications.FirebaseInstanceIdService();
OrderPreviewAdapter adapter = null;
var rows = new List<View>();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (words.FirstOrDefault())
        {
            case "push":
                var parts = line.Substring(line.IndexOf("push") + 4).Split('|').Select(p => p.Trim()).ToList();
                var bundle = parts.Skip(2).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
                bundle["gcm.notification.title"] = parts[0];
                bundle["gcm.notification.body"] = parts[1];
                bundle["google.message_id"] = "0:" + DateTime.Now.Ticks;
                messaging.OnMessageReceived(new RemoteMessage(bundle));
                looper.Loop(TimeSpan.FromSeconds(3));
                break;
            case "decoy":
                NotificationObject.NotifyDecoy(activity);
                looper.Loop(TimeSpan.FromSeconds(3));
                break;
            case "ok":
            case "back":
                if (AlertDialog.Showing == null)
                    Console.WriteLine("no dialog on screen");
                else if (words[0] == "ok")
                    AlertDialog.Showing.Button.PerformClick();
                else
                    AlertDialog.Showing.Cancel();
                looper.Loop(TimeSpan.FromSeconds(3));
                break;
            case "token":
                FirebaseInstanceId.Instance.DeleteInstanceId();
                instanceId.OnTokenRefresh();
                Console.WriteLine("token: " + DroidManager.GetManager().FireBaseToken);
                break;
            case "pause":
                activity.PerformPause();
                break;
            case "resume":
                activity.PerformResume();
                break;
            case "order":
                if (words.Length % 2 == 0)
                    throw new FormatException();
                var items = Enumerable.Range(0, words.Length / 2)
                    .Select(i => new ProductOrder { Product = new Product { Name = words[2 * i + 1] }, Quantity = int.Parse(words[2 * i + 2]) })
                    .ToList();
                // Unlike a ListView, parent is passed as null and no row is recycled, so GetView
                // builds every row anew.
                adapter = new OrderPreviewAdapter(activity, items);
                // A ListView's part: one row for each item.
                rows = Enumerable.Range(0, adapter.Count).Select(i => adapter.GetView(i, null, null)).ToList();
                ShowRows();
                break;
            case "plus":
            case "minus":
                var button = words[0] == "plus" ? Resource.Id.orderEntryPlus : Resource.Id.orderEntryMinus;
                rows[int.Parse(words[1])].FindViewById<Button>(button).PerformClick();
                ShowRows();
                break;
            case "type":
                rows[int.Parse(words[1])].FindViewById<EditText>(Resource.Id.orderEntryQ).Text = string.Join(" ", words.Skip(2));
                ShowRows();
                break;
            default:
                throw new FormatException();
        }
    }
    catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("usage: push TITLE | BODY [| key=value ...], decoy, ok, back, token, pause, resume, order NAME QTY ..., plus N, minus N, type N TEXT");
    }
}

void ShowRows()
{
    for (int i = 0; i < rows.Count; i++)
    {
        var quantity = rows[i].FindViewById<EditText>(Resource.Id.orderEntryQ);
        var title = rows[i].FindViewById<TextView>(Resource.Id.orderEntryName);
        Console.WriteLine($"row {i}: [-] [{quantity.Text}] ({quantity.Width} px) [+] {title.Text} ({title.Width} px); ordered: {adapter[i].Quantity}");
    }
}
