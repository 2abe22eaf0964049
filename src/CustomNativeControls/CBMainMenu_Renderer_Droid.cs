/*
 * Connects a Xamarin.Forms CBMainMenu element to a native CBMainMenuControl_Droid on Android. The
 * element raises events when the whole menu, its top sub-menu or a single sub-menu needs drawing,
 * showing or closing, or when text or a scaled size must be measured. The renderer handles each
 * event either by calling the native control or by writing results back to the element. In the
 * other direction, the touch methods on the renderer pass straight to the element, and the control
 * holds a reference to this renderer through RendererInstance.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ElteNex.Views.MainMenu;


[assembly: Xamarin.Forms.ExportRenderer(typeof(CBMainMenu), typeof(ElteNex.Droid.CustomNativeControls.CBMainMenu_Renderer_Droid))]
namespace ElteNex.Droid.CustomNativeControls
{
  public class CBMainMenu_Renderer_Droid:ViewRenderer<CBMainMenu,CBMainMenuControl_Droid>
  {

    public CBMainMenu_Renderer_Droid(Android.Content.Context context): base(context)
    {
    }

    protected override void OnElementChanged (ElementChangedEventArgs<CBMainMenu> e)
    {
      base.OnElementChanged(e);
      // The native control is made only once, on the first element change; later changes reuse it
      // and only move the event subscriptions.
      if (Control == null)
      {
        var rle=new CBMainMenuControl_Droid(Context);
        rle.RendererInstance = this;

        SetNativeControl(rle);
      }

      // Handlers are removed from the old element before they are added to the new one, so a
      // replaced element no longer drives this control.
      if (e.OldElement!=null)
      {
        e.OldElement.OnMenuNeedsRendering -= Element_OnMenuNeedsRendering;
        e.OldElement.OnTopMenuNeedsRendering -= Element_OnTopMenuNeedsRendering;
        e.OldElement.OnMeasureSubMenuText -= Element_OnMeasureSubMenuText;
        e.OldElement.OnCalculateScaledSize -= Element_OnCalculateScaledSize;
        e.OldElement.OnSubMenuNeedsShowing -= Element_OnSubMenuNeedsShowing;
        e.OldElement.OnSubMenuNeedsClosing -= Element_OnSubMenuNeedsClosing;
      }
      

      if (Element!=null)
      {
        Element.OnMenuNeedsRendering+=Element_OnMenuNeedsRendering;
        Element.OnTopMenuNeedsRendering+=Element_OnTopMenuNeedsRendering;
        Element.OnMeasureSubMenuText+=Element_OnMeasureSubMenuText;
        Element.OnCalculateScaledSize += Element_OnCalculateScaledSize;
        Element.OnSubMenuNeedsShowing += Element_OnSubMenuNeedsShowing;
        Element.OnSubMenuNeedsClosing += Element_OnSubMenuNeedsClosing;
      }

      

    }

    
    /// <summary>
    /// Converts a size in Xamarin.Forms units to device pixels by the display density and stores it
    /// on the element; for example, 100 x 50 at density 2.0 gives 200 x 100.
    /// </summary>
    void Element_OnCalculateScaledSize(double xfWidth, double xfHeight)
    {
      var metrics = Resources.DisplayMetrics;
      Element.ScaledWidth = xfWidth * metrics.Density;    // As defined in xaml.
      Element.ScaledHeight = xfHeight * metrics.Density; // As defined in xaml.
    }

    /// <summary>
    /// Returns the size that the native control computes for the given title text.
    /// </summary>
    Size Element_OnMeasureSubMenuText(string text)
    {
      return Control.MeasureTitleText(text);
    }

    

    protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged (sender, e);
      var changedProperty =  e.PropertyName;
    }

    
    /// <summary>
    /// Returns false and draws nothing when the element's sub-menu list is null or empty; otherwise
    /// it asks the control to render the whole menu and returns true.
    /// </summary>
    bool Element_OnMenuNeedsRendering()
    {
      if (Element.SubMenuViews==null || Element.SubMenuViews.Count==0)
      {
        return false;
      }

      Control.RenderMenu();

      return true;
    }


    /// <summary>
    /// Uses the same guard as full rendering, but only the top sub-menu is redrawn and no result is
    /// returned.
    /// </summary>
    void Element_OnTopMenuNeedsRendering()
    {
      if (Element.SubMenuViews==null || Element.SubMenuViews.Count==0)
      {
        return;
      }

      Control.ReRenderTopSubMenu();

      return;
    }

    /// <summary>
    /// The duringInitialDraw flag is passed to the control unchanged.
    /// </summary>
    void Element_OnSubMenuNeedsShowing(CBMainMenuSubMenuView subMenuView, bool duringInitialDraw = false)
    {
      Control.AddSubMenu(subMenuView, duringInitialDraw);
    }

    void Element_OnSubMenuNeedsClosing(CBMainMenuSubMenuView subMenuView)
    {
      Control.CloseSubMenu(subMenuView);
    }

    /// <summary>
    /// The three touch methods pass positions or the release flag to the element and return its
    /// answer unchanged.
    /// </summary>
    public bool TouchStarted(CBMainMenuSubMenuView onSubMenuView, double x, double y)
    {
      return Element.TouchStarted(onSubMenuView, x, y);
    }

    public bool TouchMoved(CBMainMenuSubMenuView onSubMenuView, double x, double y)
    {
      return Element.TouchMoved(onSubMenuView, x, y);
    }

    public bool TouchEnded(CBMainMenuSubMenuView onSubMenuView, bool becauseReleased)
    {
      return Element.TouchEnded(onSubMenuView, becauseReleased);
    }

  }


}
