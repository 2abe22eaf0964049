/*
 * Renders the Xamarin.Forms GraphicsTestControl1 on Android with a GraphicsTest1Control_Droid,
 * copying the element's TitleText into it when the control is created and whenever that property
 * changes.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ElteNex.GraphicsTestControls;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GraphicsTestControl1), typeof(ElteNex.Droid.CustomNativeControls.GraphicsTest1Control_Renderer_Droid))]
namespace ElteNex.Droid.CustomNativeControls
{
  public class GraphicsTest1Control_Renderer_Droid:ViewRenderer<GraphicsTestControl1,GraphicsTest1Control_Droid>
  {

    public GraphicsTest1Control_Renderer_Droid(Android.Content.Context context): base(context)
    {
    }

    protected override void OnElementChanged (ElementChangedEventArgs<GraphicsTestControl1> e)
    {
      base.OnElementChanged(e);
      // The control is created only once; the title is copied before the control is attached, and
      // the animation is started afterwards.
      if (Control == null)
      {
        var rle=new GraphicsTest1Control_Droid(Context);
        rle.TitleText = Element.TitleText;

        SetNativeControl(rle);

        rle.StartTest();
      }

    }

    protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged (sender, e);
      // Only TitleText is forwarded; other property changes are left to the base renderer.
      if (e.PropertyName=="TitleText")
      {
        Control.TitleText = Element.TitleText;
      }

    }

  }


}
