// Stand-in for Android's android.widget TextView and EditText (Android platform, not available here).
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    // One line of text drawn with its paint inside the padding, placed by Gravity.
    public class TextView : View
    {
        readonly Paint paint = new Paint { AntiAlias = true, Color = Color.Black };
        string text = "";
        IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context) { TextSize = 14; }

        // Set text goes through the filters, as Android's setText does.
        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                foreach (var f in filters) text = f.Filter(text, 0, text.Length, "", 0, 0) ?? text;
                Invalidate();
            }
        }

        // Read in pixels, set in sp.
        public float TextSize { get => paint.TextSize; set => SetTextSize(ComplexUnitType.Sp, value); }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var metrics = Resources.DisplayMetrics;
            paint.TextSize = unit == ComplexUnitType.Px ? size : size * (unit == ComplexUnitType.Sp ? metrics.ScaledDensity : metrics.Density);
            Invalidate();
        }

        public Typeface Typeface
        {
            get => paint.Typeface;
            set { paint.Typeface = value; Invalidate(); }
        }

        // A null typeface means the default family in that style, as on Android.
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

        public Paint Paint => paint;

        public GravityFlags Gravity { get; set; }

        public void SetTextColor(Color color)
        {
            paint.Color = color;
            Invalidate();
        }

        public IInputFilter[] GetFilters() => filters;

        public void SetFilters(IInputFilter[] filters) => this.filters = filters;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = (int)Math.Ceiling(paint.MeasureText(text)) + PaddingLeft + PaddingRight;
            int h = (int)Math.Ceiling(paint.SKPaint.FontSpacing) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(w, widthMeasureSpec), ResolveSize(h, heightMeasureSpec));
        }

        protected override void OnDraw(Canvas canvas)
        {
            var m = paint.SKPaint.FontMetrics;
            float spaceX = Width - PaddingLeft - PaddingRight - paint.MeasureText(text);
            float spaceY = Height - PaddingTop - PaddingBottom - (m.Descent - m.Ascent);
            int horizontal = (int)Gravity & 7, vertical = (int)Gravity >> 4 & 7;
            float x = PaddingLeft + (horizontal == 5 ? spaceX : horizontal == 1 ? spaceX / 2 : 0);
            float y = PaddingTop - m.Ascent + (vertical == 5 ? spaceY : vertical == 1 ? spaceY / 2 : 0);
            canvas.DrawText(text, x, y, paint);
        }
    }

    // Focusing it (RequestFocus, or a tap) makes it the focused view and shows the soft keyboard.
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public InputTypes InputType { get; set; } = InputTypes.ClassText | InputTypes.TextFlagMultiLine;

        public void SetRawInputType(InputTypes type) => InputType = type;

        public override bool RequestFocus()
        {
            base.RequestFocus();
            StandInDevice.KeyboardShown = true;
            return true;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up) RequestFocus();
            return true;
        }
    }
}
