// Stand-in for Android's android.widget LinearLayout, RelativeLayout, FrameLayout and HorizontalScrollView (Android platform, not available here).
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    // Children stacked one after another, down (vertical) or across (horizontal).
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            new ViewGroup.LayoutParams(Orientation == Orientation.Vertical ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int length = 0, breadth = 0;
            foreach (var child in Children)
            {
                MeasureChild(child, widthMeasureSpec, vertical ? 0 : length, heightMeasureSpec, vertical ? length : 0);
                length += vertical ? child.MeasuredHeight : child.MeasuredWidth;
                breadth = Math.Max(breadth, vertical ? child.MeasuredWidth : child.MeasuredHeight);
            }
            SetMeasuredDimension(ResolveSize(vertical ? breadth : length, widthMeasureSpec), ResolveSize(vertical ? length : breadth, heightMeasureSpec));
        }

        /// <summary>
        /// Android's LinearLayout also applies weight, gravity, margins and padding when it places
        /// children. Here each child sits flush against the previous one at its measured size.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int offset = 0;
            foreach (var child in Children)
            {
                if (Orientation == Orientation.Vertical)
                {
                    child.Layout(0, offset, child.MeasuredWidth, offset + child.MeasuredHeight);
                    offset += child.MeasuredHeight;
                }
                else
                {
                    child.Layout(offset, 0, offset + child.MeasuredWidth, child.MeasuredHeight);
                    offset += child.MeasuredWidth;
                }
            }
        }
    }

    // Children placed by their LeftMargin / TopMargin at their layout params' size.
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = 0, h = 0;
            foreach (var child in Children)
            {
                MeasureChild(child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                var m = child.LayoutParameters as MarginLayoutParams;
                w = Math.Max(w, (m?.LeftMargin ?? 0) + child.MeasuredWidth);
                h = Math.Max(h, (m?.TopMargin ?? 0) + child.MeasuredHeight);
            }
            SetMeasuredDimension(ResolveSize(w, widthMeasureSpec), ResolveSize(h, heightMeasureSpec));
        }

        /// <summary>
        /// Android's RelativeLayout also places children by their rules, padding and right and
        /// bottom margins. Here only the left and top margins set a child's place.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var child in Children)
            {
                var m = child.LayoutParameters as MarginLayoutParams;
                int x = m?.LeftMargin ?? 0, y = m?.TopMargin ?? 0;
                child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    /// <summary>
    /// This stub keeps the base placement at 0,0, unlike Android's FrameLayout, which honours
    /// layout gravity, padding and margins.
    /// </summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        protected override LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
    }

    // Holds one child at the width it measures with no limit (fillViewport off); what lies beyond is clipped.
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            foreach (var child in Children)
                MeasureChild(child, MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpecMode.Unspecified), 0, heightMeasureSpec, 0);
        }
    }
}
