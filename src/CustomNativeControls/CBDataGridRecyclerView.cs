/*
 * A RecyclerView that reports the fixed computedWidth as its measured width and as both minimum
 * widths, whatever width its parent offers, and refuses horizontal scrolling.
 */
using Android.Content;
using Android.Util;

namespace ElteNex.Droid.CustomNativeControls
{
    public class CBDataGridRecyclerView : Android.Support.V7.Widget.RecyclerView
    {
        /// <summary>
        /// Width in pixels returned by OnMeasure and both minimum-width getters; it starts at 2000
        /// and, being public, can be changed before the next measure pass.
        /// </summary>
        public int computedWidth = 2000;
        public CBDataGridRecyclerView(Context context) : base(context)
        {
        }

        public CBDataGridRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CBDataGridRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public override bool CanScrollHorizontally(int direction)
        {
            // Returning false for every direction tells callers this view cannot scroll
            // horizontally.
            return false;
        }

        public override int MinimumWidth
        {
            get
            {
                return this.computedWidth;
            }
        }

        protected override void OnMeasure(int widthSpec, int heightSpec)
        {
            base.OnMeasure(widthSpec, heightSpec);


            // The base measure runs first so MeasuredHeight holds the height worked out from
            // heightSpec; only the width is then replaced, and widthSpec is ignored.
            this.SetMeasuredDimension(computedWidth, this.MeasuredHeight);
        }

        protected override int SuggestedMinimumWidth
        {
            get
            {
                return computedWidth;
            }
        }
    }
}
