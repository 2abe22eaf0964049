/*
 * View models behind the main menu. The root holds the text font settings and the system config's
 * settings. Sub-menu view models form a tree linked through Parent. Each sub-menu keeps its own
 * children, paging state, colours and back button, and reaches the root's settings by walking the
 * Parent links up.
 */
using System.Collections.Generic;
using ElteNex.Data;
using SkiaSharp;

namespace ElteNex.ViewModels
{
    // The whole main menu: its font and the settings of the system config.
    public class CBMainMenuViewModel
    {
        /// <summary>
        /// A bare font asset path, without the #family part that the CBGridOptions font names
        /// carry.
        /// </summary>
        public string PlatformSpecificTextFontFileName { get; } = "Fonts/DejaVuSans.ttf";
        /// <summary>
        /// CBMainMenu rewrites this on each size allocation, scaled from 18.
        /// </summary>
        public double TextFontSize { get; set; } = 18;
        public UserSessionData UserSessionData { get; } = new UserSessionData();
    }

    public class CBMainMenuButtonDataModel
    {
        public string ButtonId { get; set; }
        public string Text { get; set; }
    }

    public class CBButtonPositionAndSize
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Left and top edges count as inside; right and bottom edges do not. With X 10 and Width
        /// 50, x 10 hits and x 60 misses.
        /// </summary>
        public bool Contains(double x, double y) => x >= X && x < X + Width && y >= Y && y < Y + Height;
    }

    public class CBMenuLayoutResults
    {
        public int NumberOfPages { get; set; }
    }

    // A button of a menu page.
    public class CBMainMenuMenuButtonViewModel
    {
        public CBMainMenuButtonDataModel DataModel { get; set; }
        public CBButtonPositionAndSize PositionAndSize { get; } = new CBButtonPositionAndSize();
    }

    // A button that opens a sub-menu, and that sub-menu's pages. Parent is the menu holding it, or the
    // CBMainMenuViewModel for the top menu.
    public class CBMainMenuSubMenuButtonViewModel : CBMainMenuMenuButtonViewModel
    {
        public object Parent { get; set; }
        public List<CBMainMenuMenuButtonViewModel> Children { get; } = new List<CBMainMenuMenuButtonViewModel>();
        /// <summary>
        /// Reads DataModel.Text, so DataModel must be set before Title is used.
        /// </summary>
        public string Title => DataModel.Text;
        public int TitleHeight { get; set; }
        public CBMenuLayoutResults LayoutResults { get; set; } = new CBMenuLayoutResults();
        public int CurrentPage { get; set; } = 1;
        public bool IsEnabled { get; set; } = true;
        /// <summary>
        /// The page indicator shows only when the layout produced two or more pages.
        /// </summary>
        public bool PageIndicatorIsVisible => LayoutResults.NumberOfPages > 1;
        public SKColor BackgroundSKColor { get; set; } = new SKColor(0x40, 0x80, 0xC0);
        public SKColor ForegroundSKColor { get; set; } = new SKColor(0x10, 0x20, 0x40);
        /// <summary>
        /// Each sub-menu gets its own back button with the id "back". CBMainMenu recognises it by
        /// its view, not by this id.
        /// </summary>
        public CBMainMenuMenuButtonViewModel BackButtonViewModel { get; } = new CBMainMenuMenuButtonViewModel { DataModel = new CBMainMenuButtonDataModel { ButtonId = "back" } };
        public UserSessionData ParentUserSessionData => FindMainMenuViewModel().UserSessionData;

        public CBMainMenuViewModel FindMainMenuViewModel()
        {
            // Walks the Parent links up to the root. For a sub-menu two levels down, the walk goes
            // sub-menu, top menu, root. Every Parent on the chain must be one of these two types,
            // or the cast fails.
            return Parent as CBMainMenuViewModel ?? ((CBMainMenuSubMenuButtonViewModel)Parent).FindMainMenuViewModel();
        }
    }
}
