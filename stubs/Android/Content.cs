// Stand-in for Android.Content and Android.Content.Res on the stand-in device: contexts, intents, the
// display, and the app's resources and assets read from the files copied beside the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Microsoft.Win32.SafeHandles;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        public Resources Resources { get; } = new Resources();
        public AssetManager Assets { get; } = new AssetManager();

        /// <summary>
        /// Only the notification service is served; any other name gives null here, unlike Android,
        /// which returns its other system services.
        /// </summary>
        public object GetSystemService(string name)
        {
            return name == NotificationService ? NotificationManager.Device : null;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        NewTask = 0x10000000
    }

    public class Intent
    {
        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent PutExtra(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        static FieldInfo[] fields;

        // The ids of the app's Resource class, found by its ResourceDesigner attribute.
        static FieldInfo[] Fields => fields ??= AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => a.GetCustomAttributes<ResourceDesignerAttribute>().Select(r => a.GetType(r.FullName)))
            .SelectMany(t => t.GetNestedTypes()).SelectMany(t => t.GetFields()).ToArray();

        // The stand-in device's display.
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 2.625f };

        /// <summary>
        /// defPackage is ignored here, and a name with no matching id throws from Single, where
        /// Android returns 0.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return (int)Fields.Single(f => f.Name == name && f.DeclaringType.Name.ToLowerInvariant() == defType).GetRawConstantValue();
        }

        // The file beside the app that a resource id names, e.g. Resources/layout/orderPreviewEntry.xml.
        internal string FilePath(int id, string extension)
        {
            var field = Fields.Single(f => (int)f.GetRawConstantValue() == id);
            return Path.Combine(AppContext.BaseDirectory, "Resources", field.DeclaringType.Name.ToLowerInvariant(), field.Name + extension);
        }
    }

    public class AssetManager
    {
        public AssetFileDescriptor OpenFd(string fileName)
        {
            var handle = File.OpenHandle(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
            return new AssetFileDescriptor { FileDescriptor = handle, Length = RandomAccess.GetLength(handle) };
        }
    }

    public class AssetFileDescriptor
    {
        public SafeFileHandle FileDescriptor { get; internal set; }
        /// <summary>
        /// Never set, so it stays 0 here, as each asset is its own file; on Android it is the
        /// asset's offset within the package.
        /// </summary>
        public long StartOffset { get; internal set; }
        public long Length { get; internal set; }

        public void Close() => FileDescriptor.Dispose();
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}
