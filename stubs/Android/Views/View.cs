// Stand-in for Android's android.view.View (Android platform, not available here).
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = int.MinValue }

    public class View : Java.Lang.Object
    {
        // Set by Invalidate; the device's frame loop reads and clears it.
        internal static bool AnyInvalidated;
        static View focused;
        static readonly IBinder windowToken = new Token();
        ViewTreeObserver observer;
        Color? background;
        IOnTouchListener touchListener;
        bool pressed, longClicked;
        int pressSeq;
        float downX, downY;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public virtual int MinimumWidth => 0;
        protected virtual int SuggestedMinimumWidth => MinimumWidth;
        public bool VerticalScrollBarEnabled { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; }
        public bool DrawingCacheEnabled { get; set; }
        public bool Enabled { get; set; } = true;
        public bool IsFocused => focused == this;

        // The window's token while the view is in the top activity's content tree, as on Android.
        public IBinder WindowToken => RootView == StandInDevice.CurrentActivity?.ContentView?.RootView ? windowToken : null;

        internal View RootView => Parent == null ? this : Parent.RootView;

        // One observer per view tree, kept by its root.
        public ViewTreeObserver ViewTreeObserver => RootView.observer ?? (RootView.observer = new ViewTreeObserver());

        // The screen less what the soft keyboard covers while it is shown.
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            outRect.Left = outRect.Top = 0;
            outRect.Right = StandInDevice.ScreenWidth;
            outRect.Bottom = StandInDevice.ScreenHeight - (StandInDevice.KeyboardShown ? StandInDevice.KeyboardHeight : 0);
        }

        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<GenericMotionEventArgs> GenericMotion;
        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
            Invalidate();
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(DefaultSize(SuggestedMinimumWidth, widthMeasureSpec), DefaultSize(0, heightMeasureSpec));

        static int DefaultSize(int size, int spec) => MeasureSpec.GetMode(spec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(spec);

        /// <summary>
        /// Android's resolveSize also marks the result as too small when AtMost cuts the size; here
        /// only the smaller size comes back.
        /// </summary>
        internal static int ResolveSize(int size, int spec)
        {
            switch (MeasureSpec.GetMode(spec))
            {
                case MeasureSpecMode.Exactly: return MeasureSpec.GetSize(spec);
                case MeasureSpecMode.AtMost: return Math.Min(size, MeasureSpec.GetSize(spec));
                default: return size;
            }
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            OnLayout(changed, l, t, r, b);
            if (Parent == null) observer?.DispatchGlobalLayout();
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        // Marks the screen dirty; drawing happens in the device's next frame, never here.
        public void Invalidate() => AnyInvalidated = true;

        // The device lays the tree out again for every frame and touch, so a new layout only needs a new frame.
        public void RequestLayout() => Invalidate();

        public void SetBackgroundColor(Color color)
        {
            background = color;
            Invalidate();
        }

        public virtual void Draw(Canvas canvas)
        {
            if (background != null)
                canvas.DrawRect(0, 0, Width, Height, new Paint { Color = background.Value });
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas) { }

        protected virtual void DispatchDraw(Canvas canvas) { }

        /// <summary>
        /// Draws a fresh bitmap on every call whatever autoScale and DrawingCacheEnabled say;
        /// Android keeps a cached bitmap that it builds only while the drawing cache is enabled.
        /// </summary>
        public Bitmap GetDrawingCache(bool autoScale)
        {
            var bitmap = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
            Draw(new Canvas(bitmap));
            return bitmap;
        }

        /// <summary>
        /// Always succeeds and moves the one app-wide focus here; Android returns false for a view
        /// that is not focusable or not visible and tracks focus per window.
        /// </summary>
        public virtual bool RequestFocus()
        {
            focused = this;
            return true;
        }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;

        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;

        // The Touch handlers (Handled is true unless they clear it) or the touch listener come first, then the view's own handling.
        // As on Android, a disabled view's handlers and listener hear nothing.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (!Enabled)
                return OnTouchEvent(e);
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            else if (touchListener != null && touchListener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        // A clickable view takes the sequence: LongClick after 500 ms held in place, else Click on an up within the view.
        // Disabled, it still takes the touches but does neither, as on Android.
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (Click == null && LongClick == null) return false;
            if (!Enabled) return true;
            float x = e.GetX(), y = e.GetY();
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    pressed = true;
                    longClicked = false;
                    downX = x; downY = y;
                    int seq = ++pressSeq;
                    StandInDevice.PostDelayed(() =>
                    {
                        if (seq != pressSeq || LongClick == null) return;
                        var args = new LongClickEventArgs(true);
                        LongClick(this, args);
                        longClicked = args.Handled;
                    }, 500);
                    break;
                case MotionEventActions.Move:
                    if (Math.Abs(x - downX) > 8 || Math.Abs(y - downY) > 8) pressSeq++;
                    if (x < -8 || y < -8 || x >= Width + 8 || y >= Height + 8) pressed = false;
                    break;
                case MotionEventActions.Up:
                    pressSeq++;
                    if (pressed && !longClicked) Click?.Invoke(this, EventArgs.Empty);
                    pressed = false;
                    break;
                default:
                    pressSeq++;
                    pressed = false;
                    break;
            }
            return true;
        }

        // Creates the views that res/layout/<name>.xml names, with their ids and sizes; added to root when one is given.
        public static View Inflate(Context context, int resource, ViewGroup root)
        {
            // Reads the layout as a plain XML file from the app folder and applies only the id,
            // layout_width and layout_height attributes; Android inflates compiled resources and
            // applies every attribute the view supports.
            var name = context.Resources.GetResourceEntryName(resource);
            var view = Create(context, XDocument.Load(System.IO.Path.Combine(StandInDevice.AppFolder, "Resources", "layout", name + ".xml")).Root);
            if (root == null) return view;
            root.AddView(view);
            return root;
        }

        static View Create(Context context, XElement e)
        {
            var typeName = e.Name.LocalName.Split('.').Last();
            // Finds the class by simple name among the view types of this assembly, dropping any
            // package prefix; Android loads the class the tag names.
            var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == typeName && typeof(View).IsAssignableFrom(t)), context);
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var id = (string)e.Attribute(android + "id");
            if (id != null) view.Id = Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id");
            view.LayoutParameters = new ViewGroup.LayoutParams(Dimension((string)e.Attribute(android + "layout_width")), Dimension((string)e.Attribute(android + "layout_height")));
            foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Create(context, child));
            return view;
        }

        static int Dimension(string value)
        {
            switch (value)
            {
                case null:
                case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
            }
            // Dp, dip and sp are all scaled by Density alone here; Android also multiplies sp by
            // the user's font scale.
            var number = float.Parse(value.TrimEnd('a', 'b', 'c', 'd', 'i', 'p', 's', 'x'), System.Globalization.CultureInfo.InvariantCulture);
            return (int)(value.EndsWith("px") ? number : number * StandInDevice.Density + 0.5f);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class GenericMotionEventArgs : EventArgs
        {
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        class Token : IBinder { }
    }
}
