/*
 * Lays out and draws one open sub-menu of the main menu. Layout sizes the title band and back
 * button and then calls MeasureButtons, which places the child buttons in pages of two columns and
 * records the page count. ButtonAt maps a touch to the back button or a child button, and
 * TouchedButton with ClearTouchedButton tracks the pressed one. Button images are drawn with
 * SkiaSharp as ARGB int arrays, and child images can be shared through a per-size cache file that
 * the platform code reads or writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ElteNex.Data;
using ElteNex.ViewModels;
using ElteNex.Views.Menu;
using SkiaSharp;
using Xamarin.Forms;

namespace ElteNex.Views.MainMenu
{
    /// <summary>
    /// Pairs a button's view model with whether it is drawn pressed.
    /// </summary>
    public class CBMainMenuMenuButtonView
    {
        public CBMainMenuMenuButtonViewModel ViewModel { get; }
        public bool IsPressed { get; set; }

        public CBMainMenuMenuButtonView(CBMainMenuMenuButtonViewModel viewModel)
        {
            ViewModel = viewModel;
        }
    }

    // One open menu: its title, back button and button pages. Positions are in pixels of the menu, in
    // filmstrip coordinates: page n's buttons are (n - 1) menu widths to the right.
    public class CBMainMenuSubMenuView
    {
        readonly CBMainMenu mainMenu;
        /// <summary>
        /// Holds images for the current child button size only and is replaced when that size
        /// changes.
        /// </summary>
        CBMenuSubMenuSizeMenuButtonCache sizeCache;
        /// <summary>
        /// Fetched on the first DrawButton and reused by every later one.
        /// </summary>
        SKTypeface typeface;

        public CBMainMenuSubMenuButtonViewModel ViewModel { get; }
        public List<CBMainMenuMenuButtonView> ChildMenuButtonViews { get; }
        public CBMainMenuMenuButtonView BackButtonView { get; }
        /// <summary>
        /// A back button exists only when this menu's parent is itself a sub-menu, so the top menu
        /// has none.
        /// </summary>
        bool HasBackButton => ViewModel.Parent is CBMainMenuSubMenuButtonViewModel;
        internal CBMainMenuMenuButtonView TouchedButton { get; set; }

        public CBMainMenuSubMenuView(CBMainMenu mainMenu, CBMainMenuSubMenuButtonViewModel viewModel)
        {
            this.mainMenu = mainMenu;
            ViewModel = viewModel;
            ChildMenuButtonViews = viewModel.Children.Select(c => new CBMainMenuMenuButtonView(c)).ToList();
            BackButtonView = new CBMainMenuMenuButtonView(viewModel.BackButtonViewModel);
        }

        /// <summary>
        /// One thirtieth of the menu width, truncated: 600 gives 20, and 59 gives 1.
        /// </summary>
        int Margin => (int)mainMenu.ScaledWidth / 30;

        // The title's height and the back button's place on the first page, then the buttons.
        internal void Layout()
        {
            var textHeight = (int)mainMenu.MeasureSubMenuText(ViewModel.Title).Height;
            // The band has two margins above the text and two below; with text 40 and margin 20 it
            // is 120 high, and the back button's 80-pixel square at (20, 20) ends at 100, inside
            // it.
            ViewModel.TitleHeight = textHeight + 4 * Margin;
            var back = ViewModel.BackButtonViewModel.PositionAndSize;
            back.Width = back.Height = textHeight + 2 * Margin;
            back.X = back.Y = Margin;
            MeasureButtons();
        }

        // Two columns of buttons under the title, as many rows as fit above the page dots.
        public void MeasureButtons()
        {
            int width = (int)mainMenu.ScaledWidth, height = (int)mainMenu.ScaledHeight, margin = Margin, columns = 2;
            // Four indicator radii are kept free at the bottom for the page dots; 10 is the
            // default passed in.
            int radius = ViewModel.ParentUserSessionData.GetIntSetting("menuPageIndicatorRadius", 10).Value;
            int buttonWidth = (width - (columns + 1) * margin) / columns, buttonHeight = buttonWidth / 2;
            // With width 600, height 1000, margin 20, title 120 and radius 10, buttons are 270 by
            // 135 and rows = 840 / 155 = 5, so ten fit per page; at least one row is kept even
            // when none fit.
            int rows = Math.Max(1, (height - ViewModel.TitleHeight - 4 * radius) / (buttonHeight + margin));
            int perPage = rows * columns;
            for (var i = 0; i < ChildMenuButtonViews.Count; i++)
            {
                var p = ChildMenuButtonViews[i].ViewModel.PositionAndSize;
                // Pages fill row by row, left column first: with ten per page, button 13 lands on
                // page index 1, row 1, column 1, at X 910 and Y 275.
                int page = i / perPage, column = i % perPage % columns, row = i % perPage / columns;
                p.Width = buttonWidth;
                p.Height = buttonHeight;
                p.X = page * width + margin + column * (buttonWidth + margin);
                p.Y = ViewModel.TitleHeight + row * (buttonHeight + margin);
            }
            // This is ceiling division with a floor of one page: 14 buttons give 2 pages, and no
            // buttons give 1.
            ViewModel.LayoutResults = new CBMenuLayoutResults { NumberOfPages = Math.Max(1, (ChildMenuButtonViews.Count + perPage - 1) / perPage) };
            // Keeps the current page no higher than the new count, so page 3 becomes 2 when the
            // menu shrinks to two pages.
            ViewModel.CurrentPage = Math.Min(ViewModel.CurrentPage, ViewModel.LayoutResults.NumberOfPages);
        }

        /// <summary>
        /// x and y are in the same filmstrip coordinates as the positions. The back button is
        /// tested first and skipped when there is none, and the result is null when nothing is hit.
        /// </summary>
        internal CBMainMenuMenuButtonView ButtonAt(double x, double y)
        {
            if (HasBackButton && BackButtonView.ViewModel.PositionAndSize.Contains(x, y))
            {
                return BackButtonView;
            }
            return ChildMenuButtonViews.FirstOrDefault(b => b.ViewModel.PositionAndSize.Contains(x, y));
        }

        public bool ClearTouchedButton()
        {
            if (TouchedButton == null)
            {
                return false;
            }
            TouchedButton.IsPressed = false;
            TouchedButton = null;
            return true;
        }

        // The button's image as ARGB ints. With useCache, the images of this size come from the size cache
        // file when there is one; otherwise all are drawn and the file is written.
        public object GetImageForChildButtonView(CBMainMenuMenuButtonView childView, bool useCache)
        {
            var p = childView.ViewModel.PositionAndSize;
            if (!useCache)
            {
                return DrawButton(childView.ViewModel.DataModel.Text, p.Width, p.Height, false);
            }
            // MeasureButtons gives every child button the same size, so width and height alone
            // decide whether the cache still fits.
            if (sizeCache == null || sizeCache.Width != p.Width || sizeCache.Height != p.Height)
            {
                // The buttons' texts are part of the cache's name, so a changed menu never gets the old images.
                var texts = Encoding.UTF8.GetBytes(string.Join("\n", ChildMenuButtonViews.Select(b => b.ViewModel.DataModel.Text)));
                // The name is the menu's ButtonId, an underscore, and the 32 hex digits of the
                // texts' MD5.
                var id = ViewModel.DataModel.ButtonId + "_" + BitConverter.ToString(MD5.Create().ComputeHash(texts)).Replace("-", "");
                var cache = new CBMenuSubMenuSizeMenuButtonCache(id, p.Width, p.Height, ChildMenuButtonViews.Count);
                var platformCode = DependencyService.Get<ICBMenuButtonCachePlatformCode>();
                // Run off this thread so the platform code's awaits never wait for a busy UI thread.
                cache.HasFile = Task.Run(() => platformCode.ReadSizeCache(cache)).Result;
                // With no file, every image is drawn now and flagged loaded and changed, so the
                // write stores all of them. With a file, the entries keep what ReadSizeCache put
                // in them.
                if (!cache.HasFile)
                {
                    for (var i = 0; i < ChildMenuButtonViews.Count; i++)
                    {
                        var entry = cache.ButtonEntries[i];
                        entry.ImageData = DrawButton(ChildMenuButtonViews[i].ViewModel.DataModel.Text, p.Width, p.Height, false);
                        entry.IsLoaded = entry.ImageDataChanged = true;
                    }
                    cache.ButtonsAreLoaded = cache.NeedsToBeWritten = true;
                    // Wait blocks until the write ends, and a faulted write surfaces here as an
                    // AggregateException.
                    Task.Run(() => platformCode.WriteSizeCache(cache)).Wait();
                }
                sizeCache = cache;
            }
            // childView must be one of ChildMenuButtonViews, because its index picks the entry.
            return sizeCache.ButtonEntries[ChildMenuButtonViews.IndexOf(childView)].ImageData;
        }

        public (int[] bitmap, int width, int height) GetBackButtonImage()
        {
            var p = ViewModel.BackButtonViewModel.PositionAndSize;
            // Round corners turn the square back button into a circle; with no back button the
            // result is (null, 0, 0).
            return HasBackButton ? (DrawButton("<", p.Width, p.Height, true), p.Width, p.Height) : (null, 0, 0);
        }

        // A rounded rectangle in the menu's foreground colour with the text centred on it in white.
        int[] DrawButton(string text, int width, int height, bool round)
        {
            var mainMenuViewModel = ViewModel.FindMainMenuViewModel();
            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { IsAntialias = true, Color = ViewModel.ForegroundSKColor })
            {
                canvas.Clear(SKColors.Transparent);
                // Child buttons get corners of a sixth of the height, 22.5 for a height of 135.
                var corner = round ? height / 2f : height / 6f;
                canvas.DrawRoundRect(new SKRect(0, 0, width, height), corner, corner, paint);
                paint.Color = SKColors.White;
                paint.Typeface = typeface = typeface ?? DependencyService.Get<IFontCachePlatformCode>().GetSkTypefaceForFontAsset(mainMenuViewModel.PlatformSpecificTextFontFileName);
                paint.TextSize = (float)mainMenuViewModel.TextFontSize;
                paint.TextAlign = SKTextAlign.Center;
                var bounds = new SKRect();
                paint.MeasureText(text, ref bounds);
                // This places the baseline so the text's bounds are centred. bounds.Top is
                // negative above the baseline, so with height 135, Top -30 and text height 40, the
                // baseline is 77.5 and the text spans 47.5 to 87.5.
                canvas.DrawText(text, width / 2f, (height - bounds.Height) / 2 - bounds.Top, paint);
                // Each SKColor's ARGB uint is reinterpreted as an int, so opaque pixels come out
                // negative.
                return bitmap.Pixels.Select(c => (int)(uint)c).ToArray();
            }
        }
    }
}
