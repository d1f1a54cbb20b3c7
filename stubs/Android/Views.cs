// Stand-in for Android.Views, Android.Widget and Android.Text on the stand-in device: views built from
// the app's layout files, with ids, texts, widths, clicks and text changes; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Text;
using Android.Widget;

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }
        public object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public virtual T FindViewById<T>(int id) where T : View
        {
            return Id == id ? this as T : null;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
        }

        public override T FindViewById<T>(int id)
        {
            return base.FindViewById<T>(id) ?? children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
        }
    }

    public class LayoutInflater
    {
        static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        readonly Context context;

        public LayoutInflater(Context context)
        {
            this.context = context;
        }

        public View Inflate(int resource, ViewGroup root)
        {
            var view = Create(XElement.Load(context.Resources.FilePath(resource, ".xml")));
            root?.AddView(view);
            return root ?? view;
        }

        // Each element becomes the Android.Widget view of its name, with the id its android:id names.
        View Create(XElement element)
        {
            var view = (View)Activator.CreateInstance(Type.GetType("Android.Widget." + element.Name.LocalName));
            var id = (string)element.Attribute(Android + "id");
            if (id != null)
                view.Id = context.Resources.GetIdentifier(id.Split('/')[1], "id", null);
            if (view is TextView text)
                text.Text = (string)element.Attribute(Android + "text") ?? "";
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
    }

    public class TextView : View
    {
        string text;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public int Width { get; private set; }

        public string Text
        {
            get => text;
            set
            {
                text = value;
                // The event args carry no text or positions here, unlike Xamarin.Android's
                // TextChangedEventArgs, so handlers must read Text.
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        /// <summary>
        /// Width gives back the pixels last set here, where Android's Width is the laid-out width,
        /// 0 before layout.
        /// </summary>
        public void SetWidth(int pixels) => Width = pixels;
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public abstract class BaseAdapter<T>
    {
        public abstract long GetItemId(int position);
        public abstract T this[int position] { get; }
        public abstract int Count { get; }
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}
