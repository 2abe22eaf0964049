/*
 * Draws a continuously animated graphics test. Three 500x500 gradient bitmaps, each with
 * transparent holes, are built once in the constructor. On every frame they are drawn over a
 * yellow background at positions derived from a bouncing offset x. Each draw also prints the
 * optional title text and a frame counter with the frame rate, steps x, and invalidates the view
 * so that the next draw follows. StartTest puts x back to its starting value, and setting
 * TitleText triggers a redraw.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Util;

using System.Diagnostics;

namespace ElteNex.Droid.CustomNativeControls
{
  public class GraphicsTest1Control_Droid : View
  {
    /// <summary>
    /// The dx field is the step added to x on each frame; its sign flips at the bounds so that x
    /// bounces back and forth.
    /// </summary>
    int dx = 1;
    int x = 10;
    Paint p;
    Paint textPaint;
    Paint clearPaint;
    string titleText;
    Bitmap layer1Bitmap;
    Bitmap layer2Bitmap;
    Bitmap layer3Bitmap;

    public string TitleText
    {
      get
      {
        return titleText;
      }
      set
      {
        titleText = value;
        Invalidate();
      }
    }

    /// <summary>
    /// The frame count and the stopwatch time of the previous frame are kept to print the per-frame
    /// rate.
    /// </summary>
    int nrFramesRendered=0;

    Stopwatch timingStopWatch=null;
    TimeSpan lastElapsedTimeStamp;


    public GraphicsTest1Control_Droid(Context context):base(context)
    {

      clearPaint=new Paint();
      clearPaint.Color=Color.Yellow;

      // With the Clear transfer mode, rectangles drawn with this paint wipe pixels to fully
      // transparent instead of painting colour, which cuts holes in the layer bitmaps.
      var pOut = new Paint();
      pOut.Color=Color.Transparent;
      pOut.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));


      p = new Paint();
      p.Color = Color.Red;

      textPaint = new Paint();
      textPaint.Color = Color.Black;
      textPaint.TextSize=34;

 

      layer1Bitmap = Bitmap.CreateBitmap(500,500,Bitmap.Config.Argb8888);
      var c1 = new Canvas(layer1Bitmap);


      // The shader on p is replaced for each layer, so each fill uses that layer's own gradient:
      // diagonal here, vertical for layer 2 and horizontal for layer 3.
      p.SetShader(new LinearGradient(0,0,layer1Bitmap.Width,layer1Bitmap.Height, Color.White, Color.Red, Shader.TileMode.Clamp));
      c1.DrawRect(0,0,layer1Bitmap.Width,layer1Bitmap.Height, p);
      c1.DrawRect(40,40,90,90, pOut);
      c1.DrawRect(240,40,290,90, pOut);
      c1.DrawRect(140,140,190,290, pOut);
      c1.DrawRect(60,200,120,290, pOut);

      // After the holes are cut, this last one is refilled with red at alpha 170 of 255, so it
      // stays partly see-through.
      c1.DrawRect(60,200,120,290, new Paint(){Color=new Color(255,0,0,170)});

      layer2Bitmap = Bitmap.CreateBitmap(500,500,Bitmap.Config.Argb8888);
      var c2 = new Canvas(layer2Bitmap);

    
      p.SetShader(new LinearGradient(0,0,0,layer2Bitmap.Height, new Color(255,0,0,230), Color.Purple, Shader.TileMode.Clamp));
      c2.DrawRect(0,0,layer2Bitmap.Width,layer2Bitmap.Height, p);
      c2.DrawRect(40,40,90,90, pOut);
      c2.DrawRect(240,40,290,90, pOut);
      c2.DrawRect(140,140,190,290, pOut);
      c2.DrawRect(60,200,120,290, pOut);

      c2.DrawRect(60,200,120,290, new Paint(){Color=new Color(255,0,255,170)});


      layer3Bitmap = Bitmap.CreateBitmap(500,500,Bitmap.Config.Argb8888);
      var c3 = new Canvas(layer3Bitmap);

      p.SetShader(new LinearGradient(0,0,layer3Bitmap.Width,0, new Color(0,255,0,230), Color.White, Shader.TileMode.Clamp));
      c3.DrawRect(0,0,layer3Bitmap.Width,layer3Bitmap.Height, p);
      c3.DrawRect(40,40,90,90, pOut);
      c3.DrawRect(240,40,290,90, pOut);
      c3.DrawRect(140,140,190,290, pOut);
      c3.DrawRect(60,200,120,290, pOut);

      c3.DrawRect(60,200,120,290, new Paint(){Color=new Color(0,255,0,170)});

    }

    /// <summary>
    /// This resets only x; dx keeps its current direction.
    /// </summary>
    public void StartTest()
    {
      x = 10;
      Invalidate();
    }
      

    protected override void OnDraw(Canvas canvas)
    {
      base.OnDraw(canvas);

      // The stopwatch starts on the first draw, not in the constructor, so timing begins when the
      // view first renders.
      if (timingStopWatch==null)
      {
        timingStopWatch=new Stopwatch();
        timingStopWatch.Start();
      }

      // Fills the whole canvas with yellow on each frame, which erases the previous frame and
      // shows through the holes in the layers.
      canvas.DrawRect(0,0,canvas.Width,canvas.Height, clearPaint);


      canvas.DrawBitmap(layer1Bitmap, x, 10, null);
      canvas.DrawBitmap(layer2Bitmap, 10, x, null);
      canvas.DrawBitmap(layer3Bitmap, x, x, null);


      // Later bitmaps are drawn over earlier ones. Offsets scale x by factors from 1 to 3.5, and
      // layer 3 is mirrored as 400 minus the offset; for example, x = 100 gives 400 - 150 = 250
      // here.
      canvas.DrawBitmap(layer1Bitmap, 10, (int)((float)x*1.5), null);
      canvas.DrawBitmap(layer2Bitmap, 50, (int)((float)x*1.5), null);
      canvas.DrawBitmap(layer3Bitmap, 400-(int)((float)x*1.5), 400-(int)((float)x*1.5), null);


      canvas.DrawBitmap(layer1Bitmap, 10, (x*2), null);
      canvas.DrawBitmap(layer2Bitmap, 50, (x*2), null);
      canvas.DrawBitmap(layer3Bitmap, 400-(x*2), 400-(int)((float)x*1.5), null);

      canvas.DrawBitmap(layer1Bitmap, 10, (int)((float)x*2.5), null);
      canvas.DrawBitmap(layer2Bitmap, 50, (int)((float)x*2.5), null);
      canvas.DrawBitmap(layer3Bitmap, 400-(int)((float)x*2.5), 400-(int)((float)x*1.5), null);




      canvas.DrawBitmap(layer1Bitmap, 10, (x*3), null);
      canvas.DrawBitmap(layer2Bitmap, 50, (x*3), null);
      canvas.DrawBitmap(layer3Bitmap, 400-(x*3), 400-(int)((float)x*1.5), null);

      canvas.DrawBitmap(layer1Bitmap, 10, (int)((float)x*3.5), null);
      canvas.DrawBitmap(layer2Bitmap, 50, (int)((float)x*3.5), null);
      canvas.DrawBitmap(layer3Bitmap, 400-(int)((float)x*3.5), 400-(int)((float)x*1.5), null);


    
      if (titleText!=null)
      {
        canvas.DrawText(titleText, 50, 50, textPaint);
      }


      nrFramesRendered++;
      var elapsed = timingStopWatch.Elapsed;
      var frameTime = elapsed - lastElapsedTimeStamp;
      lastElapsedTimeStamp = elapsed;
      // On the first frame the interval runs from the stopwatch start, so it is tiny; a zero
      // interval gives infinity in double arithmetic rather than an exception.
      double fpsValue = 1000d / frameTime.TotalMilliseconds;
      string fps=String.Format("Frame {0}, FPS {1:0.00}", nrFramesRendered, fpsValue);
      canvas.DrawText(fps, 10, canvas.Height-50, textPaint);


      // The bound is tested before the step, so x overshoots by one. Starting at 10 with dx 1, x
      // climbs to 301 and then falls to 9 before turning, so it stays within 9 to 301.
      if (x<10 || x>300)
      {
        dx = dx *-1;
      }

      x=x+dx;


      // Requesting a redraw from inside OnDraw keeps frames coming without a timer, as fast as the
      // view is redrawn.
      Invalidate();

    }
  }
}
