/*
 * Binds a list of product orders to list rows, each showing a product name and an editable
 * quantity with minus and plus buttons. GetView reuses or inflates a row, sizes the quantity and
 * title fields from the screen width, and stores the row position in each control's Tag. The click
 * and text-change handlers read that Tag back to find which order to change, and write straight
 * into the list given to the constructor.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using NorleRa.Objects;


namespace ObriRix.Code.Adapters
{
    public class OrderPreviewAdapter : BaseAdapter<ProductOrder>
    {
        List<ProductOrder> items;
        Activity context;
        public OrderPreviewAdapter(Activity context, List<ProductOrder> items)
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override ProductOrder this[int position] {  get { return items[position]; } }
        public override int Count { get { return items.Count; } }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.orderPreviewEntry, null);

            int screenWidth = context.Resources.DisplayMetrics.WidthPixels;

            var itemQuantity = view.FindViewById<EditText>(Resource.Id.orderEntryQ);
            var itemTitle = view.FindViewById<TextView>(Resource.Id.orderEntryName);
            var itemMinus = view.FindViewById<Button>(Resource.Id.orderEntryMinus);
            var itemPlus= view.FindViewById<Button>(Resource.Id.orderEntryPlus);

            itemQuantity.SetWidth((int)(0.1 * screenWidth));
            itemTitle.SetWidth((int)(0.6 * screenWidth));
            // Removing before adding stops a recycled row from piling up duplicate handlers, which
            // would apply one click several times.
            itemMinus.Click -= ItemMinus_Click;
            itemMinus.Click += ItemMinus_Click;
            // Tags are rewritten on every bind because a recycled row may last have shown a
            // different position.
            itemMinus.Tag = position;
            itemPlus.Click -= ItemPlus_Click;
            itemPlus.Click += ItemPlus_Click;
            itemPlus.Tag = position;
            itemQuantity.TextChanged -= ItemQuantity_TextChanged;
            itemQuantity.TextChanged += ItemQuantity_TextChanged; ;
            itemQuantity.Tag = position;

            // Setting Text raises TextChanged, which parses the same number back into the order.
            itemQuantity.Text = items[position].Quantity.ToString();
            itemTitle.Text = items[position].Product.Name;
            return view;
        }

        void ItemQuantity_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                var itemQuantity = (EditText)sender;
                int index = (int)itemQuantity.Tag;
                // Empty or non-numeric text makes Parse throw; the catch swallows it and keeps the
                // old quantity, so clearing the field before typing "12" leaves the old value
                // until "1" is entered.
                items[index].Quantity = Int32.Parse(itemQuantity.Text);
            }
            catch { };
        }

        private void UpdateView(View view,int position)
        {
            var itemQ = view.FindViewById<EditText>(Resource.Id.orderEntryQ);
            itemQ.Text = items[position].Quantity.ToString();
        }

        void ItemPlus_Click(object sender, EventArgs e)
        {
            var itemPlus = (Button)sender;
            int index = (int)itemPlus.Tag;
            items[index].Quantity++;
            // The button's parent is expected to hold the quantity field, so the refresh can find
            // it there.
            View container = itemPlus.Parent as View;
            UpdateView(container, index);
        }

        private void ItemMinus_Click(object sender, EventArgs e)
        {
            var itemMinus = (Button)sender;
            int index = (int) itemMinus.Tag;
            // Quantity stops at zero: at 0, a minus click does nothing.
            if (items[index].Quantity>0)
            {
                items[index].Quantity--;
                View container = itemMinus.Parent as View;
                UpdateView(container, index);
            }               

        }
    }
}
