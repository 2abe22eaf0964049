// Stand-in for Android's android.view.ViewGroup and its layout params (Android platform, not available here).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        View touchTarget;

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public void AddView(View child) => AddView(child, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, LayoutParams layoutParams)
        {
            // Android throws an IllegalStateException with this message; this stub throws a plain
            // Java.Lang.Exception.
            if (child.Parent != null) throw new Java.Lang.Exception("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = layoutParams;
            child.Parent = this;
            children.Add(child);
            Invalidate();
        }

        public void RemoveView(View child)
        {
            if (children.Remove(child)) child.Parent = null;
            if (touchTarget == child) touchTarget = null;
            Invalidate();
        }

        public void RemoveAllViews()
        {
            foreach (var child in children.ToArray()) RemoveView(child);
        }

        internal override View Find(int id)
        {
            var found = base.Find(id);
            for (int i = 0; found == null && i < children.Count; i++) found = children[i].Find(id);
            return found;
        }

        // Android's rule for the spec a child gets from its parent's spec, the space used and the child's own size.
        protected static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode(spec);
            int size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0) return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (mode == MeasureSpecMode.Unspecified) return MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Unspecified);
            if (childDimension == LayoutParams.MatchParent) return MeasureSpec.MakeMeasureSpec(size, mode);
            return MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
        }

        internal void MeasureChild(View child, int widthSpec, int usedWidth, int heightSpec, int usedHeight)
        {
            var lp = child.LayoutParameters;
            var m = lp as MarginLayoutParams;
            // Unlike Android's measureChildWithMargins, the parent's own padding is not added to
            // the space used, so children are measured as if the parent had none.
            child.Measure(GetChildMeasureSpec(widthSpec, usedWidth + (m?.LeftMargin + m?.RightMargin ?? 0), lp.Width),
                GetChildMeasureSpec(heightSpec, usedHeight + (m?.TopMargin + m?.BottomMargin ?? 0), lp.Height));
        }

        internal IEnumerable<View> Children => children;

        // Children stacked at the top left, each at its measured size (the plain container, as FrameLayout).
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = 0, h = 0;
            foreach (var child in children)
            {
                MeasureChild(child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                w = Math.Max(w, child.MeasuredWidth);
                h = Math.Max(h, child.MeasuredHeight);
            }
            SetMeasuredDimension(ResolveSize(w, widthMeasureSpec), ResolveSize(h, heightMeasureSpec));
        }

        /// <summary>
        /// Android's ViewGroup leaves onLayout abstract. Here every child is put at 0,0 at its
        /// measured size, with no padding, margins or gravity.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var child in children) child.Layout(0, 0, child.MeasuredWidth, child.MeasuredHeight);
        }

        // Each child drawn translated to its place and clipped to its bounds.
        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in children.ToArray())
            {
                canvas.Save();
                canvas.Translate(child.Left, child.Top);
                canvas.ClipRect(0, 0, child.Width, child.Height);
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        // A down goes to the topmost child under it (in the child's coordinates); the child that takes it gets the rest of the sequence.
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                touchTarget = null;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    var child = children[i];
                    if (e.GetX() >= child.Left && e.GetX() < child.Right && e.GetY() >= child.Top && e.GetY() < child.Bottom
                        && child.DispatchTouchEvent(e.Offset(-child.Left, -child.Top)))
                    {
                        touchTarget = child;
                        return true;
                    }
                }
                return base.DispatchTouchEvent(e);
            }
            var target = touchTarget;
            // Only Up clears the target here. Android also resets it on Cancel and lets the parent
            // take a sequence through onInterceptTouchEvent, which this stub never calls.
            if (e.Action == MotionEventActions.Up) touchTarget = null;
            return target != null ? target.DispatchTouchEvent(e.Offset(-target.Left, -target.Top)) : base.DispatchTouchEvent(e);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public int Width;
            public int Height;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;

            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }
}
