// Stand-in for the Android support library's RecyclerView and LinearLayoutManager (Android platform, not available here).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    // Creates and binds one holder per row (kept in its pool) and lays the rows out through its layout manager.
    public class RecyclerView : ViewGroup
    {
        readonly RecycledViewPool pool = new RecycledViewPool();
        Adapter adapter;
        LayoutManager layoutManager;

        public const int NoPosition = -1;

        public RecyclerView(Context context) : base(context) { }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context) { }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context) { }

        /// <summary>
        /// Always false in this stub, whereas Android's RecyclerView answers from its layout
        /// manager and how far its content can still scroll.
        /// </summary>
        public virtual bool CanScrollHorizontally(int direction) => false;

        public void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            Invalidate();
        }

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null) this.adapter.RecyclerView = null;
            pool.Clear();
            this.adapter = adapter;
            // A null adapter throws here, while Android's SetAdapter accepts null to detach the
            // current adapter.
            adapter.RecyclerView = this;
            Rebind();
        }

        public RecycledViewPool GetRecycledViewPool() => pool;

        // Rows keep their holders; holders the pool no longer has (or rows that are new) are created; every row is bound.
        internal void Rebind()
        {
            var holders = pool.Holders;
            int count = adapter.ItemCount;
            if (holders.Count > count) holders.RemoveRange(count, holders.Count - count);
            while (holders.Count < count) holders.Add(adapter.OnCreateViewHolder(this, 0));
            RemoveAllViews();
            for (int i = 0; i < count; i++)
            {
                Bind(i);
                AddView(holders[i].ItemView);
            }
        }

        internal void Bind(int position)
        {
            var holder = pool.Holders[position];
            holder.AdapterPosition = position;
            adapter.OnBindViewHolder(holder, position);
            Invalidate();
        }

        // Rows take the width as given and the height they want.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = 0, h = 0;
            if (layoutManager != null)
                foreach (var row in Children)
                {
                    MeasureChild(row, widthMeasureSpec, 0, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), 0);
                    w = Math.Max(w, row.MeasuredWidth);
                    h += row.MeasuredHeight;
                }
            SetMeasuredDimension(ResolveSize(Math.Max(w, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(h, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) => layoutManager?.LayoutRows(Children);

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;

            public abstract int ItemCount { get; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public void NotifyItemChanged(int position) => RecyclerView?.Bind(position);

            public void NotifyDataSetChanged() => RecyclerView?.Rebind();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = NoPosition;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal abstract void LayoutRows(IEnumerable<View> rows);
        }

        public class RecycledViewPool : Java.Lang.Object
        {
            /// <summary>
            /// Keeps a holder for every item, not only scrapped ones as Android's pool does, so
            /// every row has a live view; Android creates views only for the rows on screen.
            /// </summary>
            internal readonly List<ViewHolder> Holders = new List<ViewHolder>();

            public void Clear() => Holders.Clear();
        }
    }

    // Rows stacked top to bottom.
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }

        internal override void LayoutRows(IEnumerable<View> rows)
        {
            int top = 0;
            foreach (var row in rows)
            {
                row.Layout(0, top, row.MeasuredWidth, top + row.MeasuredHeight);
                top += row.MeasuredHeight;
            }
        }
    }
}
