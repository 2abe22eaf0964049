// Stand-in for Xamarin.Forms' Android renderers: ViewRenderer, ElementChangedEventArgs, PlatformEffect and the Entry renderer (Xamarin.Forms.Platform.Android, not available here).
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using AView = Android.Views.View;
using AColor = Android.Graphics.Color;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(Xamarin.Forms.Platform.Android.EntryRenderer))]
namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Builds a tree of Android view groups that mirrors the Forms element tree. CreateRenderer
    /// picks each element's exported renderer type, or a plain ViewRenderer where none is exported.
    /// SetElement hooks the element's property and child events, creates renderers for the children
    /// it already has, and lays itself out at the element's bounds times the screen density. Layout
    /// then flows downward: OnLayout sizes a root page to the view it is given, makes the native
    /// control fill the renderer, and lays out each child renderer from its own element.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    interface IRenderer
    {
        void SetElement(VisualElement element);
        void LayoutFromElement();
    }

    // Each element's renderer: the element's exported renderer, or a plain container where none is exported.
    static class Platform
    {
        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(AView), typeof(Platform), null);

        internal static AView GetRenderer(VisualElement element) => (AView)element.GetValue(RendererProperty);

        internal static void SetRenderer(VisualElement element, AView renderer) => element.SetValue(RendererProperty, renderer);

        internal static AView CreateRenderer(VisualElement element, Context context)
        {
            var type = Internals.Registrar.Registered.GetHandlerTypeForObject(element) ?? typeof(ViewRenderer<VisualElement, AView>);
            var renderer = (IRenderer)Activator.CreateInstance(type, context);
            renderer.SetElement(element);
            return (AView)renderer;
        }
    }

    // A view group placed at its element's bounds (× density) that holds the native control, filling it, and the renderers of the element's children.
    public class ViewRenderer<TElement, TNativeView> : ViewGroup, IRenderer, IEffectControlProvider where TElement : VisualElement where TNativeView : AView
    {
        public ViewRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        public TNativeView Control { get; private set; }

        float Density => Resources.DisplayMetrics.Density;

        void IRenderer.SetElement(VisualElement element)
        {
            Element = (TElement)element;
            element.PropertyChanged += ElementPropertyChanged;
            element.ChildAdded += ChildAdded;
            element.ChildRemoved += ChildRemoved;
            ((IVisualElementController)element).IsPlatformEnabled = true;
            Platform.SetRenderer(element, this);
            OnElementChanged(new ElementChangedEventArgs<TElement>(null, Element));
            foreach (var child in ((IElementController)element).LogicalChildren)
                ChildAdded(element, new ElementEventArgs(child));
            element.EffectControlProvider = this;
            UpdateBackground();
            ((IRenderer)this).LayoutFromElement();
        }

        void IRenderer.LayoutFromElement()
        {
            var b = Element.Bounds;
            int l = Px(b.X), t = Px(b.Y), r = Px(b.Right), bottom = Px(b.Bottom);
            if (b.Width < 0 || b.Height < 0) return;
            bool moved = l != Left || t != Top || r != Right || bottom != Bottom;
            Layout(l, t, r, bottom);
            if (moved) Invalidate();
        }

        int Px(double units) => (int)Math.Round(units * Density);

        // The root page takes the size it is given; the control fills the renderer, and the children go where their elements are.
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Element.Parent is Application)
                Element.Layout(new Rectangle(0, 0, (r - l) / Density, (b - t) / Density));
            LayoutControl();
            for (int i = 0; i < ChildCount; i++)
                (GetChildAt(i) as IRenderer)?.LayoutFromElement();
        }

        void LayoutControl()
        {
            if (Control == null) return;
            Control.Measure(MeasureSpec.MakeMeasureSpec(Width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(Height, MeasureSpecMode.Exactly));
            Control.Layout(0, 0, Width, Height);
        }

        void ChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement child) AddView(Platform.CreateRenderer(child, Context));
        }

        void ChildRemoved(object sender, ElementEventArgs e)
        {
            var renderer = e.Element is VisualElement child ? Platform.GetRenderer(child) : null;
            if (renderer == null) return;
            RemoveView(renderer);
            renderer.Dispose();
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "X" || e.PropertyName == "Y" || e.PropertyName == "Width" || e.PropertyName == "Height")
                ((IRenderer)this).LayoutFromElement();
            OnElementPropertyChanged(sender, e);
        }

        // Pages are white, as under the light theme, unless their element says otherwise.
        void UpdateBackground()
        {
            var c = Element.BackgroundColor;
            if (c != Color.Default)
                SetBackgroundColor(AColor.Argb((int)(c.A * 255), (int)(c.R * 255), (int)(c.G * 255), (int)(c.B * 255)));
            else if (Element is Page)
                SetBackgroundColor(AColor.White);
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(Control);
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        // The element's own properties reach the native view here, so an override that skips the base loses them.
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                UpdateBackground();
            else if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName && Control != null)
                Control.Enabled = Element.IsEnabled;
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
            LayoutControl();
        }

        // Disposes the children's renderers and the control, and detaches the element's effects.
        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                for (int i = 0; i < ChildCount; i++)
                    if (GetChildAt(i) is IRenderer) GetChildAt(i).Dispose();
                Element.PropertyChanged -= ElementPropertyChanged;
                Element.ChildAdded -= ChildAdded;
                Element.ChildRemoved -= ChildRemoved;
                Element.EffectControlProvider = null;
                if (Platform.GetRenderer(Element) == this) Platform.SetRenderer(Element, null);
                Element = null;
                Control?.Dispose();
                Control = null;
            }
            base.Dispose(disposing);
        }
    }

    public class ViewRenderer : ViewRenderer<View, AView>
    {
        public ViewRenderer(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        /// <summary>
        /// This stub creates only a bare EditText and never ties it to the Entry, so Text,
        /// placeholder and colours are not copied in either direction. In Xamarin.Forms, the
        /// EntryRenderer keeps the native text and the element's Text in step.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e) => SetNativeControl(new EditText(Context));
    }
}
