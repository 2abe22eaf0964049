/*
 * Signature-style drawing view: each touch-down starts a new Path that later moves extend, and
 * Draw paints an optional base64-supplied starting bitmap at the top-left with every stored path
 * over it. IsBlank stays true until a move adds a line or a loaded image has a non-zero sampled
 * pixel, and Clear resets both the strokes and the image. GetContentAsBitmap returns the drawing
 * cache that the constructor turns on.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace ElteNex.Droid
{
    public class CBDrawingPanel : View, View.IOnTouchListener
    {
        /// <summary>
        /// One shared round-capped, 5-pixel black stroke paint, also passed when drawing the
        /// starting bitmap.
        /// </summary>
        Paint paint;
        List<Path> paths;
        Point lastPoint;
        Path segmentPath;
        Bitmap initialImage;
        bool isBlank;


        public bool IsBlank { get => isBlank; set { isBlank = value; } }
        public string InitialImageAsBase64String
        {
            set
            {
                if (value != null && value != "")
                {
                    var data = Base64.Decode(value, 0);
                    initialImage = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                    isBlank = true;
                    int count = 0;
                    // Samples every third row and every third column, leaving a row at its first
                    // pixel whose ARGB value is non-zero; for a 9x9 image that checks rows and
                    // columns 0, 3 and 6, and a fully transparent black pixel counts as empty.
                    for (int i = 0; i < initialImage.Height; i += 3)
                    {
                        for (int j = 0; j < initialImage.Width; j += 3)
                        {
                            if (initialImage.GetPixel(j, i) != 0)
                            {
                                count++;
                                break;
                            }
                        }
                    }
                    if (count > 0)
                    {
                        isBlank = false;
                    }
                }
                else
                {
                    // A null or empty string only drops the image; isBlank keeps its previous
                    // value.
                    initialImage = null;
                }
            }

        }

        public CBDrawingPanel(Context context) : base(context)
        {
            paint = new Paint();
            paint.Color = Color.Black;
            paint.StrokeCap = Paint.Cap.Round;
            paint.StrokeJoin = Paint.Join.Round;
            paint.StrokeWidth = 5;
            paint.SetStyle(Paint.Style.Stroke);
            SetOnTouchListener(this);
            DrawingCacheEnabled = true;
        }

        public void Clear()
        {
            if (paths != null)
            {
                // The list is emptied rather than dropped, so the next touch-down reuses it.
                paths.Clear();
            }
            initialImage = null;
            isBlank = true;
            Invalidate();
        }

        public Bitmap GetContentAsBitmap()
        {
            return GetDrawingCache(true);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    {
                        // Touch coordinates are truncated to whole pixels before going into the
                        // path.
                        lastPoint = new Point((int)e.GetX(), (int)e.GetY());
                        segmentPath = new Path();
                        segmentPath.MoveTo(lastPoint.X, lastPoint.Y);
                        if (paths == null)
                        {
                            paths = new List<Path>();
                        }
                        paths.Add(segmentPath);
                        Invalidate();
                        break;
                    }
                case MotionEventActions.Move:
                    {
                        Point newPoint = new Point((int)e.GetX(), (int)e.GetY());
                        segmentPath.LineTo(newPoint.X, newPoint.Y);
                        // Only a move marks the panel non-blank, so a tap with no movement leaves
                        // IsBlank true.
                        isBlank = false;
                        Invalidate();
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        Invalidate();
                        break;
                    }
            }
            // Returning true claims the touch so the Move and Up events of the same gesture keep
            // arriving.
            return true;
        }

        public void Redraw()
        {
            Invalidate();
        }


        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            if (initialImage != null)
            {
                canvas.DrawBitmap(initialImage, 0, 0, paint);
            }
            if (paths == null || paths.Count == 0) return;
            foreach (Path path in paths)
            {
                canvas.DrawPath(path, paint);
            }
        }
    }
}
