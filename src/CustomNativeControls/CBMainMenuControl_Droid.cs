using Android.Content;
using Android.Graphics;
using Android.Renderscripts;
using Android.Views;
using Plugin.CurrentActivity;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ElteNex.Views.MainMenu;
using Xamarin.Forms.Platform.Android;
using ElteNex.ViewModels;
using Java.Lang;

// Note: Text is sometimes specified as positioned by what I refer to as the baseline. 
// It doesn't quite conform to the convention that is previously known as the baseline, but I know what I mean when I call it that.


namespace ElteNex.Droid.CustomNativeControls
{
    public class CBMainMenuControl_Droid : Android.Views.View
    {
        // -- declarations --
        // Various paints for drawing stuff

        Android.Graphics.Paint clearPaint = new Android.Graphics.Paint() { Color = Android.Graphics.Color.Transparent };
        Android.Graphics.Paint whitePaint = new Android.Graphics.Paint() { Color = Android.Graphics.Color.White };

        /// <summary>
        /// A reference to the control's platform renderer class instance
        /// </summary>
        public CBMainMenu_Renderer_Droid RendererInstance { get; set; }

        /// <summary>
        /// Any layers that should be rendered over the next.
        /// These are rendered in the order of the list.
        /// NOTE: usually will only contain one layer at a time, can hold many though.
        /// Layers support animation.
        /// </summary>
        List<CBRenderLayer_Droid> subViewLayers;
        Dictionary<CBRenderLayer_Droid, CBMainMenuSubMenuView> subViewLayerToViewMap = new Dictionary<CBRenderLayer_Droid, CBMainMenuSubMenuView>();

        /// <summary>
        /// Touch-specific
        /// </summary>
        CBRenderLayer_Droid layerBeingTouched;
        bool touching;
        bool panning = false;
        double touchStartX;
        double touchStartY;
        int subMenuDragThreshold = 10;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CBMainMenuControl_Droid(Context context) : base(context)
        {
            clearPaint.SetXfermode(new PorterDuffXfermode(Android.Graphics.PorterDuff.Mode.Clear));
            Touch += HandleTouch;
        }
        
        // -- Public functions --
        /// <summary>
        /// Renders the menu to the screen
        /// Creates layers and just manages the layering.
        /// </summary>
        public bool RenderMenu()
        {
            if (RendererInstance == null || RendererInstance.Element == null || RendererInstance.Element.SubMenuViews == null)
            {
                return false;
            }

            // Throw away any previous layers so they can be garbage collected (rebuild always)
            if (subViewLayers != null)
            {
                subViewLayers = null;
            }

            // Render the current list of sub-menu views to the screen
            subViewLayers = new List<CBRenderLayer_Droid>();
            foreach (var subMenuView in RendererInstance.Element.SubMenuViews)
            {
                AddSubMenu(subMenuView);
            }

            return true;
        }



        /// <summary>
        /// Creates a renders a new top-level sub-menu layer.
        /// </summary>
        public void AddSubMenu(CBMainMenuSubMenuView subMenuView, bool duringInitialDraw = true)
        {
            // Size to render layers at - full size of screen so that we have a nice area to work with to animate
            double canvasWidth = RendererInstance.Element.ScaledWidth;
            double canvasHeight = RendererInstance.Element.ScaledHeight;

            // Set up render targets
            var numberOfPages = System.Math.Max(1, subMenuView.ViewModel.LayoutResults.NumberOfPages);
            var currentPage = System.Math.Max(1, subMenuView.ViewModel.CurrentPage);
            var renderTargets = new Bitmap[numberOfPages];

            for (var n = 0; n < numberOfPages; ++n)
            {
                renderTargets[n] = Bitmap.CreateBitmap((int)canvasWidth, (int)canvasHeight, Bitmap.Config.Argb8888);
            }
            
            // Create the new menu layer and render it
            var renderLayer = new CBRenderLayer_Droid(renderTargets, subMenuView);
            // Starts the layer shifted left by whole screen widths so the current page lands on
            // screen, e.g. page 3 of a 1080-wide canvas gives CurrX = -2160.
            renderLayer.CurrX = -(int)canvasWidth * (currentPage - 1);

            // Reduces the back button X to its position within one page, so repeated rebuilds
            // don't keep adding page offsets. The next line re-adds the offset of the current
            // page.
            subMenuView.ViewModel.BackButtonViewModel.PositionAndSize.X %= (int)canvasWidth;
            // The back button X is kept in filmstrip coordinates (page offset included), which
            // keeps it in step with the page changes in HandleTouch_Up that add or subtract one
            // canvas width.
            subMenuView.ViewModel.BackButtonViewModel.PositionAndSize.X += (int)canvasWidth * (currentPage - 1);

            // This is an async method whose task is not awaited, but it has no awaits inside, so
            // the pages are drawn before this call returns.
            RenderSubMenuView(renderLayer);
            RenderBackButton(renderLayer, subMenuView);
                  
            if (!duringInitialDraw)
            {
                // Fades the new layer in from fully transparent while sliding it 30 pixels down
                // and right back to the page offset set above, over 15 frames.
                renderLayer.SetupAnimation(renderLayer.CurrX - 30.0f, -30.0f, 0.0f, renderLayer.CurrX, 0.0f, 1.0f, 15);
            }
            
            // Add render layer
            subViewLayers.Add(renderLayer);
            // Every layer in subViewLayers must have an entry here; OnDraw and the touch handlers
            // index this map directly.
            subViewLayerToViewMap[renderLayer] = subMenuView;


        }

        public void CloseSubMenu(CBMainMenuSubMenuView subMenuView)
        {
            // Make sure the view being closed is actually the most recently opened
            var lastMenuView = subViewLayers.Last();
            // Throws if subViewLayers is null or empty, because Last() has nothing to return.
            if (subViewLayerToViewMap[lastMenuView] != subMenuView)
            {
                return;
            }

            // Only the last sub-menu can be closed
            lastMenuView.Removing = true;
            // Fades to transparent while moving 30 pixels up and left over 15 frames. The opacity
            // change is what keeps the animation running until the end.
            lastMenuView.SetupAnimation(lastMenuView.CurrX, lastMenuView.CurrY, lastMenuView.CurrOpacity,
                lastMenuView.CurrX - 30.0f, lastMenuView.CurrY - 30.0f, 0.0f, 15);
            Invalidate();
        }

        public Xamarin.Forms.Size MeasureTitleText(string text)
        {
            // Get any needed params
            var MainMenuViewModel = (RendererInstance.Element.BindingContext as CBMainMenuViewModel);
            Paint textPaint = new Paint();
			Typeface font = Typeface.CreateFromAsset(CrossCurrentActivity.Current.AppContext.Assets, MainMenuViewModel.PlatformSpecificTextFontFileName);
			textPaint.SetTypeface(font);
            textPaint.TextSize = (float)MainMenuViewModel.TextFontSize;

            // The starting size of these rects makes no difference, because GetTextBounds
            // overwrites them.
            Android.Graphics.Rect textBounds = new Android.Graphics.Rect(0, 0, 3000, 3000);
            Android.Graphics.Rect heightBounds = new Android.Graphics.Rect(0, 0, 3000, 3000);
            textPaint.GetTextBounds(text, 0, text.Length, textBounds);
            // A fixed sample with both ascender and descender letters gives one line height for
            // every title, so the height does not depend on which letters the text contains.
            textPaint.GetTextBounds("ygWB", 0, 4, heightBounds);

            // The width comes from the actual text and the height from the sample string.
            return new Xamarin.Forms.Size(textBounds.Width(), heightBounds.Height());
        }
        
        /// <summary>
        /// Renders a menu's content to the given layer
        /// 
        /// +----------------+
        /// |     Title      |
        /// +----------------+
        /// |     Canvas     |
        /// |                |
        /// |                |
        /// |                |
        /// +----------------+
        /// </summary>
        private async Task<bool> RenderSubMenuView(CBRenderLayer_Droid renderLayer)
        {
            // Establish graphics context
            CBMainMenuSubMenuButtonViewModel subMenuButtonViewModel = renderLayer.SubMenuView.ViewModel;
            CBMainMenuViewModel mainMenuViewModel = subMenuButtonViewModel.FindMainMenuViewModel();

            // Get the number of pages to render
            var numberOfPages = System.Math.Max(1, subMenuButtonViewModel.LayoutResults.NumberOfPages);

            // Set up paints etc
            renderLayer.InitialisePaints(mainMenuViewModel);
            
            // Render each page
            for (var pageIndex = 0; pageIndex < numberOfPages; ++pageIndex)
            {
                // Set up graphics context
                Bitmap renderTarget = renderLayer.RenderTarget[pageIndex];
                Canvas graphicsContext = new Canvas(renderTarget);
                // Each page bitmap is one screen wide, so page n starts n widths along the
                // filmstrip. Button X values are in filmstrip coordinates, e.g. X 1200 on page 1
                // of a 1080-wide canvas is drawn at 120.
                double canvasOffset = graphicsContext.Width * pageIndex;

                // Wipe canvas
                graphicsContext.DrawRect(0, 0, graphicsContext.Width, graphicsContext.Height, clearPaint);

                // Draw background
                graphicsContext.DrawRect(0, 0, renderTarget.Width, renderTarget.Height, renderLayer.BackgroundPaint);


                // Set up centering on font
                Android.Graphics.Rect textBounds = new Android.Graphics.Rect(0, 0, graphicsContext.Width, graphicsContext.Height);
                Android.Graphics.Rect heightBounds = new Android.Graphics.Rect(0, 0, graphicsContext.Width, graphicsContext.Height);
                renderLayer.TextPaint.GetTextBounds(subMenuButtonViewModel.Title, 0, subMenuButtonViewModel.Title.Length, textBounds);
                renderLayer.TextPaint.GetTextBounds("ygWB", 0, 4, heightBounds);

                // Render title
                double gWidth = graphicsContext.Width;

                double titleLeft = (gWidth - textBounds.Width()) / 2;
                // Centres the sample line height vertically inside TitleHeight and returns the
                // bottom edge, which is where DrawText puts the text. For example, TitleHeight 100
                // and height 40 give 30 + 40 = 70.
                float titleBottom = (float)(subMenuButtonViewModel.TitleHeight - heightBounds.Height()) / 2 + heightBounds.Height();
                graphicsContext.DrawText(subMenuButtonViewModel.Title, (float)titleLeft, titleBottom, renderLayer.TextPaint);

                // Render contained buttons if they exist and are OK
                if (renderLayer.SubMenuView.ChildMenuButtonViews != null)
                {
                    // RE-measure all the buttons because we're about to render them
                    renderLayer.SubMenuView.MeasureButtons();

                    bool firstTimeThroughLoop = true;

                    foreach (var childView in renderLayer.SubMenuView.ChildMenuButtonViews)
                    {
                        CBButtonPositionAndSize positionAndSize = childView.ViewModel.PositionAndSize;

                        // Check if a re-draw is needed because the button has changed size
                        if (firstTimeThroughLoop)
                        {
                            if (renderLayer.ButtonBitmapsWidth != positionAndSize.Width || renderLayer.ButtonBitmapsHeight != positionAndSize.Height)
                            {
                                renderLayer.ClearButtonBitmaps();
                            }
                            
                            firstTimeThroughLoop = false;
                        }
                        
                        // Get the image for the button
                        var buttonViewModel = childView.ViewModel as CBMainMenuMenuButtonViewModel;
                        
                        // First, check if we have a cached copy of the button's image
                        var buttonBitmap = renderLayer.GetButtonBitmap(buttonViewModel.DataModel.ButtonId);
                        if (buttonBitmap == null) // We don't, so we create a new one
                        {
                            // The image comes back as an object and is cast to int[] ARGB pixels.
                            // Its length must be at least Width × Height, or CreateBitmap throws.
                            buttonBitmap = Bitmap.CreateBitmap((int[])renderLayer.SubMenuView.GetImageForChildButtonView(childView, true), 
                                positionAndSize.Width, 
                                positionAndSize.Height, 
                                Bitmap.Config.Argb8888);

                            // CacheBitmap also throws away the cache if this size differs from the
                            // cached size.
                            renderLayer.CacheBitmap(buttonViewModel.DataModel.ButtonId, positionAndSize.Width, positionAndSize.Height, buttonBitmap);
                        }

                        int buttonWidth = positionAndSize.Width;
                        int buttonHeight = positionAndSize.Height;
                        float buttonX = positionAndSize.X;
                        float buttonY = positionAndSize.Y;

                        // Pressed buttons are drawn 6 pixels lower and further right to look
                        // pushed in. The hit area does not move.
                        if (childView.IsPressed)
                        {
                            buttonX += 6;
                            buttonY += 6;
                        }
                        buttonX -= (float)canvasOffset;

                        // Draw image to screen
                        if (buttonBitmap != null)
                        {
                            graphicsContext.DrawBitmap(buttonBitmap, buttonX, buttonY, null);
                        }
                    }
                }


                if (subMenuButtonViewModel.PageIndicatorIsVisible)
                {
                    // Style
                    int radius = (int)subMenuButtonViewModel.ParentUserSessionData.GetIntSetting("menuPageIndicatorRadius", 10).Value;
                    // Dots are rings of the full radius, and the current page gets a filled dot at
                    // 60% of that radius.
                    float innerRadius = (float)((double)radius * 0.60f);

                    // Dots are spaced 3 × radius apart. For example, radius 10 and 3 pages give a
                    // totalWidth of 80, which is used to centre the row, and the first centre is
                    // 10 past that left edge.
                    int totalWidth = radius * ((numberOfPages + 1) * 2);
                    double iX = (gWidth - totalWidth) / 2 + (double)radius;
                    // Puts the dot centres one diameter above the bottom edge.
                    float iY = (float)(graphicsContext.Height - radius * 2);
                    float iX2 = (float)iX;

                    for (int n = 0; n < numberOfPages; ++n)
                    {
                        // The style has to be reset on each pass because the fill for the current
                        // page changes the shared paint.
                        renderLayer.IndicatorPaint.SetStyle(Paint.Style.Stroke);
                        graphicsContext.DrawCircle(iX2, iY, radius, renderLayer.IndicatorPaint);

                        if (n == pageIndex)
                        {
                            renderLayer.IndicatorPaint.SetStyle(Paint.Style.Fill);

                            graphicsContext.DrawCircle(iX2, iY, (float)innerRadius, renderLayer.IndicatorPaint);
                        }

                        // Increment
                        iX2 += (float)(3 * radius);
                    }
                }

                // Apply fuzzy effect to background canvas
                if (renderLayer.SubMenuView != RendererInstance.Element.TopSubMenuView)
                {
                    RenderScript renderScript = RenderScript.Create(Context);
                    // Input and output must use the same type so that CopyTo can write the result
                    // back into renderTarget.
                    Allocation input = Allocation.CreateFromBitmap(renderScript, renderTarget, Allocation.MipmapControl.MipmapFull, AllocationUsage.Script);
                    Allocation output = Allocation.CreateTyped(renderScript, input.Type);
                    ScriptIntrinsicBlur script = ScriptIntrinsicBlur.Create(renderScript, Android.Renderscripts.Element.U8_4(renderScript));
                    script.SetInput(input);
                    // RenderScript's intrinsic blur accepts a radius only in the range (0, 25].
                    script.SetRadius((float)12);
                    script.ForEach(output);


                    output.CopyTo(renderTarget);
                    input.Destroy();
                    output.Destroy();
                    script.Destroy();
                    renderScript.Destroy();
                }
            }

            return true;
        }

        private CBRenderLayer_Droid GetTopSubMenuLayer()
        {
            if (subViewLayers == null || subViewLayers.Count == 0)
            {
                return null;
            }

            return subViewLayers.Last();
        }

        public void ReRenderTopSubMenu()
        {
            var topLayer = GetTopSubMenuLayer();
            if (topLayer != null)
            {
                ReRenderSubMenuLayer(topLayer);
            }
        }

        private void ReRenderSubMenuLayer(CBRenderLayer_Droid layerToReRender)
        {
            // This lookup throws KeyNotFoundException if the layer is not in the map.
            var subMenuView = subViewLayerToViewMap[layerToReRender];

            RenderSubMenuView(layerToReRender);
            Invalidate();
        }





        private void RenderBackButton(CBRenderLayer_Droid renderLayer, CBMainMenuSubMenuView subMenuView)
        {
            var result = subMenuView.GetBackButtonImage();
            if (result.bitmap != null)
            {
                int width = result.width;
                int height = result.height;

                renderLayer.BackButtonWidth = width;
                renderLayer.BackButtonHeight = height;
                
                int[] rawPixelValues = (int[])result.bitmap;
                // BackButtonWidth and BackButtonHeight are set above. If no image comes back, the
                // layer keeps its earlier back button or none, and OnDraw skips drawing it.
                renderLayer.BackButtonRenderTarget = Bitmap.CreateBitmap(rawPixelValues, width, height, Bitmap.Config.Argb8888);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // Clear the screen
            canvas.DrawRect(0, 0, canvas.Width, canvas.Height, whitePaint);

            if (subViewLayers != null)
            {
                // Keep track of those layers that should be closed next pass
                List<CBRenderLayer_Droid> layersToClose = null;
                bool needsRedraw = false;
                var opacityPaint = new Paint();

                foreach (var renderLayer in subViewLayers)
                {
                    var menuView = subViewLayerToViewMap[renderLayer];

                    // Render layer
                    var renderTargets = renderLayer.RenderTarget;
                    var x = renderLayer.CurrX;
                    // Page bitmaps are laid next to each other starting at CurrX, so pages that
                    // are off screen are just clipped.
                    for (var n = 0; n < renderTargets.Count(); ++n)
                    {
                        // A disabled menu is drawn at a fixed alpha of 100 out of 255. This takes
                        // priority over the animated opacity.
                        if (!menuView.ViewModel.IsEnabled)
                        {
                            opacityPaint.Alpha = 100;
                            canvas.DrawBitmap(renderTargets[n], x, renderLayer.CurrY, opacityPaint);
                        }
                        else if (renderLayer.CurrOpacity != 1.0f)
                        {
                            // Opacity from 0 to 1 maps to paint alpha from 0 to 255. For example,
                            // 0.5 gives 127.
                            opacityPaint.Alpha = (int)(renderLayer.CurrOpacity * 255);
                            canvas.DrawBitmap(renderTargets[n], x, renderLayer.CurrY, opacityPaint);
                        }
                        else
                        {
                            opacityPaint.Alpha = 255;

                            if (renderLayer == subViewLayers.Last())
                            {
                                canvas.DrawBitmap(renderTargets[n], x, renderLayer.CurrY, null);
                            }
                            else
                            {
                                Paint darkenPaint = new Paint();

                                // For overlay color : 3158064 is the int for #303030 - used to darken any non-topmost layers
                                ColorFilter filter = new LightingColorFilter(3158064, 0);
                                darkenPaint.SetColorFilter(filter);
                                canvas.DrawBitmap(renderTargets[n], x, renderLayer.CurrY, darkenPaint);
                            }
                        }
                        // Moves the next page one bitmap width to the right.
                        x += renderTargets[n].Width;
                    }

                    // Update layer's animation
                    if (renderLayer.IsAnimating)
                    {
                        // The animation moves forward one step for each OnDraw call, so its speed
                        // depends on the frame rate. Invalidate below asks for the next frame.
                        if (renderLayer.UpdateAnimationForNextFrame())
                        {
                            needsRedraw = true;
                        }
                        else if (renderLayer.Removing)
                        {
                            if (layersToClose == null)
                            {
                                layersToClose = new List<CBRenderLayer_Droid>();
                            }

                            layersToClose.Add(renderLayer);
                        }
                    }

                    // Render the back button
                    if (renderLayer != null && !renderLayer.Removing && renderLayer == subViewLayers.Last())
                    {
                        if (renderLayer.BackButtonRenderTarget != null)
                        {
                            // X is kept in filmstrip coordinates, one page per canvas width, so
                            // taking it modulo the canvas width gives the button's on-screen X.
                            float backButtonX = menuView.BackButtonView.ViewModel.PositionAndSize.X % canvas.Width;
                            float backButtonY = menuView.BackButtonView.ViewModel.PositionAndSize.Y;

                            if (menuView.BackButtonView.IsPressed)
                            {
                                backButtonX += 3;
                                backButtonY += 3;
                            }

                            if (menuView.ViewModel.IsEnabled)
                            {
                                canvas.DrawBitmap(renderLayer.BackButtonRenderTarget, backButtonX, backButtonY, null);
                            }
                            else
                            {
                                // Reuses opacityPaint with its last alpha. For a disabled menu
                                // that is 100, so the button is dimmed like its layer.
                                canvas.DrawBitmap(renderLayer.BackButtonRenderTarget, backButtonX, backButtonY, opacityPaint);
                            }
                        }
                    }
                }

                bool needsUpdate = false;

                // If any layers needed to close, remove then and refresh the screen
                if (layersToClose != null)
                {
                    foreach (var layerToClose in layersToClose)
                    {
                        // Remove the menu view from renderer and from mapping
                        RendererInstance.Element.RemoveSubMenuView(subViewLayerToViewMap[layerToClose]);

                        // Remove layer
                        subViewLayers.Remove(layerToClose);
                        subViewLayerToViewMap.Remove(layerToClose);
                        
                        // Re-render the layer preceeding the one removed if it exists
                        if (subViewLayers != null && subViewLayers.Count > 0)
                        {
                            // Re-rendering the layer that is now on top clears its blur, because
                            // TopSubMenuView has changed.
                            var layerToReRender = subViewLayers.Last();
                            ReRenderSubMenuLayer(layerToReRender);
                            needsUpdate = true;
                        }
                    }

                    layersToClose = null;
                }

                // If any layer needs an updated render or the screen needs clearing, then do so
                if (needsUpdate || needsRedraw)
                {
                    Invalidate();
                }
            }
        }



        private void HandleTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    HandleTouch_Down(e);
                    return;
                case MotionEventActions.Move:
                    HandleTouch_Moved(e);
                    return;
                case MotionEventActions.Up:
                    HandleTouch_Up(e);
                    return;
                case MotionEventActions.Outside:
                    HandleTouch_Outside(e);
                    return;

            }
        }

        private void HandleTouch_Down(Android.Views.View.TouchEventArgs e)
        {
            // Respond to the relevant item
            layerBeingTouched = GetTopSubMenuLayer();
            // Only the top layer receives touches. Layers underneath are not interactive.
            if (layerBeingTouched == null || !subViewLayerToViewMap.ContainsKey(layerBeingTouched))
            {
                return;
            }

            MotionEvent.PointerCoords pointerCoords = new MotionEvent.PointerCoords();
            e.Event.GetPointerCoords(0, pointerCoords);
            var touchLocation = ConvertCoords(pointerCoords.X, pointerCoords.Y);


            // Don't do any tap-handling yet - wait until a TOUCH UP
            touching = true;
            touchStartX = touchLocation.X;
            touchStartY = touchLocation.Y;

            double additionalCanvasOffset = 0;
            var currentSubMenuView = subViewLayerToViewMap[layerBeingTouched];
            var currentPageIndex = System.Math.Max(1, currentSubMenuView.ViewModel.CurrentPage);
            var numberOfPages = System.Math.Max(1, currentSubMenuView.ViewModel.LayoutResults.NumberOfPages);

            if (numberOfPages > 1)
            {
                float canvasWidth = layerBeingTouched.RenderTarget[0].Width;
                // Adds the current page's offset so the touch is reported in the same filmstrip
                // coordinates that buttons use.
                additionalCanvasOffset = (int)((currentPageIndex - 1) * canvasWidth);
            }

            if (RendererInstance.TouchStarted(subViewLayerToViewMap[layerBeingTouched], touchLocation.X + additionalCanvasOffset, touchLocation.Y))
            {
                panning = false;
                ReRenderSubMenuLayer(layerBeingTouched);
            }
        }

        private void HandleTouch_Moved(Android.Views.View.TouchEventArgs e)
        {
            if (!touching && !panning)
            {
                return;
            }

            if (layerBeingTouched == null || !subViewLayerToViewMap.ContainsKey(layerBeingTouched))
            {
                return;
            }

            // Respond to the relevant item
            MotionEvent.PointerCoords pointerCoords = new MotionEvent.PointerCoords();
            e.Event.GetPointerCoords(0, pointerCoords);
            var touchLocation = ConvertCoords(pointerCoords.X, pointerCoords.Y);

            var currentSubMenuView = subViewLayerToViewMap[layerBeingTouched];
            var numberOfPages = System.Math.Max(1, currentSubMenuView.ViewModel.LayoutResults.NumberOfPages);

            if (currentSubMenuView.ViewModel.IsEnabled && numberOfPages > 1)
            {
                // Horizontal moves of up to 10 pixels still count as a tap. A larger move turns
                // the gesture into a page swipe.
                if (System.Math.Abs(touchLocation.X - touchStartX) > subMenuDragThreshold)
                {
                    if (touching)
                    {
                        touching = false;
                        // Leaving tap mode un-presses any button that was touched, so the swipe
                        // does not trigger it.
                        if (currentSubMenuView.ClearTouchedButton())
                        {
                            ReRenderSubMenuLayer(layerBeingTouched);
                        }

                        if (!panning)
                        {
                            panning = true;
                        }
                    }
                    if (panning)
                    {
                        var canvasWidth = layerBeingTouched.RenderTarget[0].Width;
                        double additionalOffset = (int)((System.Math.Max(1, currentSubMenuView.ViewModel.CurrentPage) - 1) * canvasWidth);
                        // While panning, the layer follows the finger from the current page's
                        // resting offset. Vertical movement is ignored.
                        layerBeingTouched.CurrX = (float)(touchLocation.X - touchStartX - additionalOffset);
                        Invalidate();
                        return;
                    }
                }
            }
            else
            {
                if (RendererInstance.TouchMoved(subViewLayerToViewMap[layerBeingTouched], touchLocation.X, touchLocation.Y))
                {
                    ReRenderSubMenuLayer(layerBeingTouched);
                }
            }
        }

        private void HandleTouch_Up(Android.Views.View.TouchEventArgs e)
        {
            if (layerBeingTouched == null || !subViewLayerToViewMap.ContainsKey(layerBeingTouched))
            {
                return;
            }

            var currentSubMenuView = subViewLayerToViewMap[layerBeingTouched];

            if (panning)
            {
                panning = false;

                var numberOfPages = System.Math.Max(1, currentSubMenuView.ViewModel.LayoutResults.NumberOfPages);
                var canvasWidth = layerBeingTouched.RenderTarget[0].Width;
                // Dragging more than a third of the screen width flips the page. A shorter drag
                // snaps back to where it was.
                float canvasThird = (int)(canvasWidth / 3.0);

                double target = 0;
                var currentPage = System.Math.Max(1, currentSubMenuView.ViewModel.CurrentPage);
                double currentTarget = (int)((currentPage - 1) * canvasWidth);
                // Displacement from the resting place: a positive value means a drag to the right,
                // toward the previous page. For example, page 2 at width 1080 with CurrX -700
                // gives 380, which is more than 360, so the menu goes back to page 1.
                double xPosition = currentTarget + layerBeingTouched.CurrX;

                // The page changes by at most one per swipe, and never below 1 or above the page
                // count.
                if (System.Math.Abs(xPosition) > canvasThird)
                {
                    // Switch current page
                    if (xPosition > 0 && currentPage > 1)
                    {
                        // Keeps the back button's filmstrip X matched to the new page, following
                        // the rule set in AddSubMenu.
                        currentSubMenuView.ViewModel.BackButtonViewModel.PositionAndSize.X -= (int)canvasWidth;
                        currentSubMenuView.ViewModel.CurrentPage--;
                    }
                    else if (xPosition < 0 && currentPage < numberOfPages)
                    {
                        currentSubMenuView.ViewModel.BackButtonViewModel.PositionAndSize.X += (int)canvasWidth;
                        currentSubMenuView.ViewModel.CurrentPage++;
                    }
                }

                currentPage = System.Math.Max(1, currentSubMenuView.ViewModel.CurrentPage);
                target = (int)((currentPage - 1) * canvasWidth);

                // If we're not where we should be, animate to there
                if (target != layerBeingTouched.CurrX)
                {
                    layerBeingTouched.SetupAnimation(layerBeingTouched.CurrX, layerBeingTouched.CurrY, layerBeingTouched.CurrOpacity,
                                                         (float)-target, layerBeingTouched.CurrY, layerBeingTouched.CurrOpacity, 15);
                    Invalidate();
                }
            }
            else
            {
                touching = false;
                if (RendererInstance.TouchEnded(currentSubMenuView, true))
                {
                    ReRenderSubMenuLayer(layerBeingTouched);
                }
            }

            // This runs for both taps and pans, so after a tap TouchEnded is called a second time.
            if (RendererInstance.TouchEnded(subViewLayerToViewMap[layerBeingTouched], true))
            {
                ReRenderSubMenuLayer(layerBeingTouched);
            }
        }

        private void HandleTouch_Outside(Android.Views.View.TouchEventArgs e)
        {
            if (layerBeingTouched == null || !subViewLayerToViewMap.ContainsKey(layerBeingTouched))
            {
                return;
            }

            // false reports that the touch ended outside, so no tap is handled.
            if (RendererInstance.TouchEnded(subViewLayerToViewMap[layerBeingTouched], false))
            {
                ReRenderSubMenuLayer(layerBeingTouched);
            }
        }

        private Xamarin.Forms.Point ConvertCoords(float x, float y)
        {
            return new Xamarin.Forms.Point(x, y);
        }

        /// <summary>
        /// Represents a layer of rendering - for animation
        /// </summary>
        private class CBRenderLayer_Droid
        {
            public CBMainMenuSubMenuView SubMenuView { get; set; }

            /// <summary>
            /// The bitmaps this layer is rendered to
            /// 
            /// Usually this only contains one image, in which case you don't need to worry about it.
            /// If there are more than one, then each one is swept together forming a filmstrip in a returned canvas.
            /// NOTE: still need to account for the fact that the final result is still a canvas - so you start rendering
            ///       to like the second part of your list.
            /// </summary>
            public Android.Graphics.Bitmap[] RenderTarget { get; set; }

            public Android.Graphics.Bitmap BackButtonRenderTarget { get; set; }

            public float BackButtonX { get; set; }
            public float BackButtonY { get; set; }
            public float BackButtonWidth { get; set; }
            public float BackButtonHeight { get; set; }

            public int ButtonBitmapsWidth { get; set; }
            public int ButtonBitmapsHeight { get; set; }

            /// <summary>
            /// Maps button IDs to bitmap images to cache pre-renderings of a specific button
            /// </summary>
            public Dictionary<string, Android.Graphics.Bitmap> ButtonBitmaps { get; set; }

            // Animation info
            /// <summary>
            /// Is this layer currently being animated?
            /// </summary>
            public bool IsAnimating
            {
                get
                {
                    return IsAnimatingPosition || IsAnimatingOpacity;
                }
            }

            /// <summary>
            /// Is this layer being animated in terms of position?
            /// </summary>
            public bool IsAnimatingPosition { get; set; }

            /// <summary>
            /// Is this layer being animated in terms of opacity?
            /// </summary>
            public bool IsAnimatingOpacity { get; set; }

            /// <summary>
            /// Opacity to start animation on
            /// </summary>
            public float StartOpacity { get; set; }

            /// <summary>
            /// X position to start animation on
            /// </summary>
            public float StartX { get; set; }

            /// <summary>
            /// Y position to start animation on
            /// </summary>
            public float StartY { get; set; }


            /// <summary>
            /// Opacity to end animation on
            /// </summary>
            public float EndOpacity { get; set; }

            /// <summary>
            /// X position to end animation on
            /// </summary>
            public float EndX { get; set; }

            /// <summary>
            /// Y position to end animation on
            /// </summary>
            public float EndY { get; set; }


            /// <summary>
            /// Current opacity
            /// </summary>
            public float CurrOpacity { get; set; }

            /// <summary>
            /// Current x translation
            /// </summary>
            public float CurrX { get; set; }

            /// <summary>
            /// Current y translation
            /// </summary>
            public float CurrY { get; set; }


            /// <summary>
            /// Opacity change per frame of animation
            /// </summary>
            public float DOpacity { get; set; }

            /// <summary>
            /// X translation change frameper frame of animation
            /// </summary>
            public float DX { get; set; }

            /// <summary>
            /// Y translation change per frame of animation
            /// </summary>
            public float DY { get; set; }

            /// <summary>
            /// Is this layer currently removing itself at the end of its animation?
            /// </summary>
            public bool Removing { get; internal set; }

            /// <summary>
            /// Default constructor
            /// </summary>
            public CBRenderLayer_Droid(Android.Graphics.Bitmap[] renderTarget, CBMainMenuSubMenuView subMenuView)
            {
                SubMenuView = subMenuView;
                RenderTarget = renderTarget;
                CurrX = 0;
                CurrY = 0;
                CurrOpacity = 1.0f;
            }

            /// <summary>
            /// Custom constructor
            /// </summary>
            public CBRenderLayer_Droid(Android.Graphics.Bitmap[] renderTarget, CBMainMenuSubMenuView subMenuView, float x, float y, float opacity)
            {
                SubMenuView = subMenuView;
                RenderTarget = renderTarget;
                CurrX = x;
                CurrY = y;
                CurrOpacity = opacity;
            }

            /// <summary>
            /// Sets up this particular render layer to animate from the given parameters over the given number of frames
            /// </summary>
            public void SetupAnimation(float sx, float sy, float so, float ex, float ey, float eo, int overFrames)
            {
                StartX = sx;
                StartY = sy;
                StartOpacity = so;
                EndX = ex;
                EndY = ey;
                EndOpacity = eo;

                CurrX = StartX;
                CurrY = StartY;
                // Flags are only ever set here, never cleared. A direction with no change keeps
                // its earlier delta until UpdateAnimationForNextFrame clears it.
                CurrOpacity = StartOpacity;

                // Set up the animation effect to happen during updating
                if (StartOpacity != EndOpacity)
                {
                    IsAnimatingOpacity = true;
                    // The step is a straight linear change per frame. For example, opacity 0 to 1
                    // over 15 frames gives a step of about 0.0667.
                    DOpacity = (EndOpacity - StartOpacity) / overFrames;
                }

                if (StartX != EndX || StartY != EndY)
                {
                    IsAnimatingPosition = true;
                    DX = (EndX - StartX) / overFrames;
                    DY = (EndY - StartY) / overFrames;
                }
            }

            /// <summary>
            /// Called when an update is being made - animates this particular layer
            /// </summary>
            public bool UpdateAnimationForNextFrame()
            {
                if (IsAnimatingOpacity)
                {
                    bool stillAnimatingOpacity = false;

                    if (DOpacity != 0.0f)
                    {
                        stillAnimatingOpacity = true;
                        CurrOpacity += DOpacity;

                        // Stops exactly on the end value, so float rounding never overshoots.
                        if ((DOpacity > 0.0f && CurrOpacity >= EndOpacity) || (DOpacity < 0.0f && CurrOpacity <= EndOpacity))
                        {
                            CurrOpacity = EndOpacity;
                            DOpacity = 0.0f;
                        }
                    }

                    IsAnimatingOpacity = stillAnimatingOpacity;
                }

                if (IsAnimatingPosition)
                {
                    bool stillAnimatingX = false;

                    if (DX != 0.0f)
                    {
                        stillAnimatingX = true;
                        CurrX += DX;

                        if ((DX > 0.0f && CurrX >= EndX) || (DX < 0.0f && CurrX <= EndX))
                        {
                            CurrX = EndX;
                            DX = 0.0f;
                        }
                    }

                    bool stillAnimatingY = false;

                    if (DY != 0.0f)
                    {
                        stillAnimatingY = true;
                        CurrY += DY;

                        if ((DY > 0.0f && CurrY >= EndY) || (DY < 0.0f && CurrY <= EndY))
                        {
                            CurrY = EndY;
                            DY = 0.0f;
                        }
                    }

                    IsAnimatingPosition = stillAnimatingX || stillAnimatingY;
                }

                // Returns false once every property has reached its end. OnDraw takes that as the
                // moment to remove layers marked Removing.
                return IsAnimatingOpacity || IsAnimatingPosition;
            }


            public Android.Graphics.Paint BackgroundPaint { get; set; }
            public Android.Graphics.Paint TextPaint { get; set; }
            public Android.Graphics.Paint IndicatorPaint { get; set; }



            public void InitialisePaints(CBMainMenuViewModel mainMenuViewModel)
            {
                if (BackgroundPaint == null)
                {
                    // The background alpha is fixed at 90, so layers underneath show through a
                    // little. Paints are built once per layer and are not refreshed if the colours
                    // change later.
                    BackgroundPaint = new Android.Graphics.Paint() { Color = new Android.Graphics.Color(SubMenuView.ViewModel.BackgroundSKColor.Red, SubMenuView.ViewModel.BackgroundSKColor.Green, SubMenuView.ViewModel.BackgroundSKColor.Blue, 90) };
                }

                if (TextPaint == null)
                {
                    TextPaint = new Paint() { Color = new Android.Graphics.Color(SubMenuView.ViewModel.ForegroundSKColor.Red, SubMenuView.ViewModel.ForegroundSKColor.Green, SubMenuView.ViewModel.ForegroundSKColor.Blue, 255) };
                    TextPaint.AntiAlias = true;

                    var font = Typeface.CreateFromAsset(CrossCurrentActivity.Current.AppContext.Assets, mainMenuViewModel.PlatformSpecificTextFontFileName);
                    TextPaint.SetTypeface(font);
                    TextPaint.TextSize = (float)mainMenuViewModel.TextFontSize;
                }

                if (IndicatorPaint == null)
                {
                    IndicatorPaint = new Paint() { Color = new Android.Graphics.Color(SubMenuView.ViewModel.ForegroundSKColor.Red, SubMenuView.ViewModel.ForegroundSKColor.Green, SubMenuView.ViewModel.ForegroundSKColor.Blue, 255) };
                }
            }






            
            internal void ClearButtonBitmaps()
            {
                if (ButtonBitmaps != null)
                {
                    foreach (var buttonId in ButtonBitmaps.Keys)
                    {
                        // Frees the native bitmap memory at once, so nothing has to wait for the
                        // garbage collector.
                        ButtonBitmaps[buttonId].Dispose();
                    }

                    ButtonBitmaps = null;
                }
            }

            /// <summary>
            /// The cache holds only one size. Caching a bitmap of a new size drops every existing
            /// entry first.
            /// </summary>
            internal void CacheBitmap(string buttonId, int width, int height, Bitmap bitmap)
            {
                // Clear cached bitmaps if button size has just changed
                if (ButtonBitmapsWidth != width || ButtonBitmapsHeight != height)
                {
                    ClearButtonBitmaps();

                    ButtonBitmapsWidth = width;
                    ButtonBitmapsHeight = height;
                }

                if (ButtonBitmaps == null)
                {
                    ButtonBitmaps = new Dictionary<string, Bitmap>();
                }

                // A duplicate ID replaces the old entry without disposing it.
                ButtonBitmaps[buttonId] = bitmap;
            }

            internal Android.Graphics.Bitmap GetButtonBitmap(string buttonId)
            {
                if (ButtonBitmaps != null)
                {
                    if (ButtonBitmaps.ContainsKey(buttonId))
                    {
                        return ButtonBitmaps[buttonId];
                    }
                }

                return null;
            }
        }
    }
}
