/*
 * Builds the menu tree from system config XML and handles touches for the open sub-menus.
 * FromSystemConfig turns the XML into view models and opens the top menu as the first entry of
 * SubMenuViews. Later sub-menus are pushed when their buttons are released, and removed once their
 * closing animation ends. Drawing, text measuring and scaling are left to the event handlers, and
 * each size change lays out every open sub-menu again. A touch runs through TouchStarted,
 * TouchMoved and TouchEnded, with the sub-menu view holding the pressed button between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElteNex.ViewModels;
using Xamarin.Forms;

namespace ElteNex.Views.MainMenu
{
    // The main menu: a stack of open menus, the top one taking the touches. A platform renderer draws it.
    public class CBMainMenu : View
    {
        /// <summary>
        /// These hooks are for the renderer; with no handler attached, the step is skipped.
        /// </summary>
        public event Func<bool> OnMenuNeedsRendering;
        public event Action OnTopMenuNeedsRendering;
        public event Func<string, Size> OnMeasureSubMenuText;
        public event Action<double, double> OnCalculateScaledSize;
        public event Action<CBMainMenuSubMenuView, bool> OnSubMenuNeedsShowing;
        public event Action<CBMainMenuSubMenuView> OnSubMenuNeedsClosing;
        // An ordinary (not sub-menu) button was released; gives its id.
        public event Action<string> ButtonPressed;

        public List<CBMainMenuSubMenuView> SubMenuViews { get; } = new List<CBMainMenuSubMenuView>();
        /// <summary>
        /// The last entry is the sub-menu shown on top. The value is null when no menu was read.
        /// </summary>
        public CBMainMenuSubMenuView TopSubMenuView => SubMenuViews.LastOrDefault();
        public double ScaledWidth { get; set; }
        public double ScaledHeight { get; set; }

        // <systemConfig><setting name=".." value=".."/><menu title=".."><button id=".." text=".."/><menu id=".." title="..">..</menu></menu></systemConfig>
        public static CBMainMenu FromSystemConfig(string systemConfigXml)
        {
            var mainMenuViewModel = new CBMainMenuViewModel();
            var menu = new CBMainMenu { BindingContext = mainMenuViewModel };
            var config = systemConfigXml == null ? null : XElement.Parse(systemConfigXml);
            // Without a top-level menu element, the settings are not read either and SubMenuViews
            // stays empty.
            if (config?.Element("menu") == null)
            {
                return menu;
            }
            foreach (var setting in config.Elements("setting"))
            {
                // A later setting with the same name overwrites an earlier one.
                mainMenuViewModel.UserSessionData.Settings[(string)setting.Attribute("name")] = (string)setting.Attribute("value");
            }
            // Only the first menu element is used, and the top menu's parent is the root view
            // model.
            menu.SubMenuViews.Add(new CBMainMenuSubMenuView(menu, ReadMenu(config.Element("menu"), mainMenuViewModel)));
            return menu;
        }

        static CBMainMenuSubMenuButtonViewModel ReadMenu(XElement element, object parent)
        {
            var menu = new CBMainMenuSubMenuButtonViewModel { Parent = parent, DataModel = ReadData(element, "title") };
            // Nested menus recurse with this menu as their parent. Elements other than menu and
            // button are skipped, and the XML order becomes the order of Children.
            foreach (var child in element.Elements())
            {
                if (child.Name == "menu")
                {
                    menu.Children.Add(ReadMenu(child, menu));
                }
                else if (child.Name == "button")
                {
                    menu.Children.Add(new CBMainMenuMenuButtonViewModel { DataModel = ReadData(child, "text") });
                }
            }
            return menu;
        }

        static CBMainMenuButtonDataModel ReadData(XElement element, string textAttribute)
        {
            // A missing id becomes "main" and missing text becomes "". For example, <button
            // text="Go"/> reads as id main with text Go.
            return new CBMainMenuButtonDataModel { ButtonId = (string)element.Attribute("id") ?? "main", Text = (string)element.Attribute(textAttribute) ?? "" };
        }

        /// <summary>
        /// With no handler attached, every text measures as a zero Size.
        /// </summary>
        internal Size MeasureSubMenuText(string text) => OnMeasureSubMenuText?.Invoke(text) ?? default(Size);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            OnCalculateScaledSize?.Invoke(width, height);
            // Layout runs only after the handler has left both scaled sizes positive.
            if (ScaledWidth <= 0 || ScaledHeight <= 0)
            {
                return;
            }
            ((CBMainMenuViewModel)BindingContext).TextFontSize = 18 * ScaledWidth / width;
            foreach (var subMenuView in SubMenuViews)
            {
                subMenuView.Layout();
            }
            OnMenuNeedsRendering?.Invoke();
        }

        // x and y are in the sub-menu's filmstrip coordinates.
        public bool TouchStarted(CBMainMenuSubMenuView onSubMenuView, double x, double y)
        {
            // Only the top sub-menu, and only while enabled, takes a press. On any other sub-menu,
            // any held button is cleared and false is returned.
            var button = onSubMenuView == TopSubMenuView && onSubMenuView.ViewModel.IsEnabled ? onSubMenuView.ButtonAt(x, y) : null;
            onSubMenuView.ClearTouchedButton();
            if (button == null)
            {
                return false;
            }
            button.IsPressed = true;
            // The press is remembered on the sub-menu view, so TouchMoved and TouchEnded know
            // which button is held.
            onSubMenuView.TouchedButton = button;
            return true;
        }

        // Moving off the pressed button lets it go without acting.
        public bool TouchMoved(CBMainMenuSubMenuView onSubMenuView, double x, double y)
        {
            var button = onSubMenuView.TouchedButton;
            // Returns true only when a button is held, the point has left its rectangle and
            // ClearTouchedButton returns true. Moves inside the button keep it pressed.
            return button != null && !button.ViewModel.PositionAndSize.Contains(x, y) && onSubMenuView.ClearTouchedButton();
        }

        public bool TouchEnded(CBMainMenuSubMenuView onSubMenuView, bool becauseReleased)
        {
            var button = onSubMenuView.TouchedButton;
            // The held button is cleared in every case. When ClearTouchedButton returns false, the
            // touch counts as not handled.
            if (!onSubMenuView.ClearTouchedButton())
            {
                return false;
            }
            // A touch that ends without a release drops the press without acting.
            if (!becauseReleased)
            {
                return true;
            }
            // The back button only asks the handler to close its sub-menu; the view leaves the
            // stack in RemoveSubMenuView.
            if (button == onSubMenuView.BackButtonView)
            {
                OnSubMenuNeedsClosing?.Invoke(onSubMenuView);
            }
            else if (button.ViewModel is CBMainMenuSubMenuButtonViewModel subMenu)
            {
                // The new view is laid out before it is pushed, so it is already on top when the
                // handler shows it.
                var subMenuView = new CBMainMenuSubMenuView(this, subMenu);
                subMenuView.Layout();
                SubMenuViews.Add(subMenuView);
                OnSubMenuNeedsShowing?.Invoke(subMenuView, false);
            }
            else
            {
                // Any other button reports its id, which is "main" when the XML gave none.
                ButtonPressed?.Invoke(button.ViewModel.DataModel.ButtonId);
            }
            return true;
        }

        // Called when a closed sub-menu's animation has ended.
        public void RemoveSubMenuView(CBMainMenuSubMenuView subMenuView)
        {
            SubMenuViews.Remove(subMenuView);
        }
    }
}
