// Stand-in for the rest of the device that the app calls: Android.OS, Android.Util, Android.Media,
// Android.Graphics and Xamarin.Essentials' vibration. Sound, vibration and log lines are printed.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Android.Content.Res;
using Microsoft.Win32.SafeHandles;

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    // The UI thread's queue: set as that thread's SynchronizationContext, async methods started on it
    // continue on it as Loop runs them.
    public class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;

        public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        // Runs posted work until the async methods started on this thread have ended, or the timeout passes.
        public void Loop(TimeSpan timeout)
        {
            var end = DateTime.Now + timeout;
            while ((operations > 0 || queue.Count > 0) && queue.TryTake(out var work, (int)Math.Max(0, (end - DateTime.Now).TotalMilliseconds)))
                work();
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }

    // Writes logcat-style lines, one a line of the message.
    public static class Log
    {
        public static void Verbose(string tag, string msg) => Write('V', tag, msg);
        public static void Debug(string tag, string msg) => Write('D', tag, msg);
        public static void Info(string tag, string msg) => Write('I', tag, msg);
        public static void Error(string tag, string msg) => Write('E', tag, msg);
        public static void Wtf(string tag, string msg) => Write('A', tag, msg);

        static void Write(char priority, string tag, string msg)
        {
            foreach (var line in msg.Split('\n'))
                Console.WriteLine($"{priority}/{tag}: {line}");
        }
    }
}

namespace Android.Media
{
    public class MediaPlayer
    {
        byte[] sound;

        public void Reset() => sound = null;

        // Reads the sound at once, so the caller may close the descriptor, as on Android.
        public void SetDataSource(SafeFileHandle fd, long offset, long length)
        {
            sound = new byte[length];
            RandomAccess.Read(fd, sound, offset);
        }

        public void Prepare()
        {
        }

        public void Start()
        {
            Console.WriteLine($"[sound playing, {sound.Length} bytes]");
        }

        public void Stop()
        {
            Console.WriteLine("[sound stopped]");
        }

        public void Release()
        {
            sound = null;
            Console.WriteLine("[player released]");
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        internal Bitmap(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }

    public static class BitmapFactory
    {
        // Loads Resources/drawable/NAME.png beside the app; null when it is absent.
        public static Bitmap DecodeResource(Resources res, int id)
        {
            var path = res.FilePath(id, ".png");
            return File.Exists(path) ? new Bitmap(File.ReadAllBytes(path)) : null;
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        static DateTime until;

        // Whether the device vibrates now.
        public static bool IsVibrating => DateTime.Now < until;

        public static void Vibrate(TimeSpan duration)
        {
            until = DateTime.Now + duration;
            Console.WriteLine($"[vibrating for {duration.TotalSeconds} s]");
        }

        public static void Cancel()
        {
            until = DateTime.MinValue;
            Console.WriteLine("[vibration cancelled]");
        }
    }
}
