using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.Views;
using ElteNex.ViewModels;
using ElteNex.Views.MainMenu;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using static AppFiles;

// Job 25: the main menu on the app's main page, built from the saved system config.
public class MainMenuTests
{
    // The top menu "Main" holds the sub-menu "Stock" (first button) and then `main` buttons.
    static string Config(int main, int stock) =>
        "<systemConfig><setting name=\"menuPageIndicatorRadius\" value=\"12\"/><menu title=\"Main\"><menu id=\"stock\" title=\"Stock\">" +
        Buttons("s", stock) + "</menu>" + Buttons("b", main) + "</menu></systemConfig>";

    static string Buttons(string prefix, int count) =>
        string.Concat(Enumerable.Range(1, count).Select(i => $"<button id=\"{prefix}{i}\" text=\"{prefix}{i}\"/>"));

    static CBMainMenu Launch(string config, bool keepCache = false)
    {
        Directory.CreateDirectory(Personal);
        var cache = Path.Combine(Personal, "MenuButtonImages");
        if (!keepCache && Directory.Exists(cache))
        {
            Directory.Delete(cache, true);
        }
        File.WriteAllText(Path.Combine(Personal, "systemConfig.xml"), config);
        StandInDevice.Reset();
        StandInDevice.Launch(typeof(ElteNex.Droid.MainActivity).Assembly);
        StandInDevice.DrawFrames();
        return (CBMainMenu)((ContentPage)Application.Current.MainPage).Content;
    }

    static SKBitmap Shot() => SKBitmap.Decode(StandInDevice.Screenshot());

    static SKColor At(SKBitmap shot, CBButtonPositionAndSize p, double fx, double fy) =>
        shot.GetPixel(p.X % StandInDevice.ScreenWidth + (int)(p.Width * fx), p.Y + (int)(p.Height * fy));

    // Buttons, dots and text are drawn in the menu's dark foreground colour over a light background.
    static bool Dark(SKColor c) => c.Red < 0x40;

    static void TapOn(CBButtonPositionAndSize p) =>
        StandInDevice.Tap(p.X % StandInDevice.ScreenWidth + p.Width / 2, p.Y + p.Height / 2);

    // Centre of page dot n (0-based) with the config's radius of 12.
    static bool DotFilled(SKBitmap shot, int pages, int n) =>
        Dark(shot.GetPixel((StandInDevice.ScreenWidth - 24 * (pages + 1)) / 2 + 12 + 36 * n, StandInDevice.ScreenHeight - 24));

    [Theory]
    [InlineData(2, 1)]
    [InlineData(20, 2)]
    public void MenuFromSystemConfigRendersTitleButtonsAndPageDots(int buttons, int pages)
    {
        var menu = Launch(Config(buttons, 1));
        var view = menu.TopSubMenuView;
        Assert.Equal("Main", view.ViewModel.Title);
        Assert.Equal(pages, view.ViewModel.LayoutResults.NumberOfPages);
        var shot = Shot();
        Assert.Contains(Enumerable.Range(0, StandInDevice.ScreenWidth), x => Dark(shot.GetPixel(x, view.ViewModel.TitleHeight / 2)));
        foreach (var button in view.ChildMenuButtonViews.Where(b => b.ViewModel.PositionAndSize.X < StandInDevice.ScreenWidth))
        {
            Assert.True(Dark(At(shot, button.ViewModel.PositionAndSize, 0.05, 0.5)));
        }
        Assert.Equal(pages > 1, DotFilled(shot, pages, 0));
    }

    [Fact]
    public void TapOnSubMenuButtonOpensItAnimatedOverTheBlurredMenuAndBackClosesIt()
    {
        var menu = Launch(Config(8, 2));
        var before = StandInDevice.Screenshot();
        // Row 4 of the top menu, where Stock has no buttons.
        var below = menu.TopSubMenuView.ChildMenuButtonViews[8].ViewModel.PositionAndSize;
        TapOn(menu.TopSubMenuView.ChildMenuButtonViews[0].ViewModel.PositionAndSize);
        Assert.Equal("Stock", menu.TopSubMenuView.ViewModel.Title);
        var stockButton = menu.TopSubMenuView.ChildMenuButtonViews[1].ViewModel.PositionAndSize;
        var back = menu.TopSubMenuView.BackButtonView.ViewModel.PositionAndSize;

        var firstFrame = Shot();
        StandInDevice.DrawFrames();
        var shot = Shot();
        Assert.Equal(new SKColor(0x10, 0x20, 0x40), At(shot, stockButton, 0.05, 0.5));
        Assert.NotEqual(At(shot, stockButton, 0.05, 0.5), At(firstFrame, stockButton, 0.05, 0.5));
        Assert.True(Dark(At(shot, back, 0.5, 0.2)));
        // The blur spreads the menu below past its buttons' edges.
        int y = below.Y + below.Height / 2;
        Assert.NotEqual(shot.GetPixel(below.X - 30, y), shot.GetPixel(below.X - 4, y));

        TapOn(back);
        StandInDevice.DrawFrames();
        Assert.Single(menu.SubMenuViews);
        Assert.Equal(before, StandInDevice.Screenshot());
    }

    [Theory]
    [InlineData(-500, 2)]
    [InlineData(-200, 1)]
    [InlineData(500, 1)]
    public void SwipePastAThirdOfTheWidthChangesPageAShorterOneSnapsBack(int dx, int page)
    {
        var menu = Launch(Config(20, 1));
        var before = StandInDevice.Screenshot();
        StandInDevice.Swipe(540, 1500, 540 + dx, 1500);
        StandInDevice.DrawFrames();
        Assert.Equal(page, menu.TopSubMenuView.ViewModel.CurrentPage);
        var shot = StandInDevice.Screenshot();
        Assert.Equal(page == 1, before.SequenceEqual(shot));
        Assert.Equal(page == 1, DotFilled(SKBitmap.Decode(shot), 2, 0));
        Assert.Equal(page == 2, DotFilled(SKBitmap.Decode(shot), 2, 1));
    }

    // The menu's own Forms properties reach its view: a disabled menu takes no taps.
    [Fact]
    public void DisabledMenuTakesNoTaps()
    {
        var menu = Launch(Config(2, 0));
        var pressed = new List<string>();
        menu.ButtonPressed += pressed.Add;
        menu.IsEnabled = false;
        TapOn(menu.TopSubMenuView.ChildMenuButtonViews[1].ViewModel.PositionAndSize);
        Assert.Empty(pressed);
        menu.IsEnabled = true;
        TapOn(menu.TopSubMenuView.ChildMenuButtonViews[1].ViewModel.PositionAndSize);
        Assert.Equal(new[] { "b1" }, pressed);
    }

    [Fact]
    public void PressedButtonIsDrawnPressedReleaseActsMovingOffDoesNot()
    {
        var menu = Launch(Config(2, 0));
        var pressed = new List<string>();
        menu.ButtonPressed += pressed.Add;
        var button = menu.TopSubMenuView.ChildMenuButtonViews[1];
        var p = button.ViewModel.PositionAndSize;
        float x = p.X + p.Width / 2, y = p.Y + p.Height / 2;

        StandInDevice.Touch(MotionEventActions.Down, x, y);
        Assert.True(button.IsPressed);
        // Drawn 6 pixels lower and further right.
        Assert.False(Dark(Shot().GetPixel(p.X + 3, (int)y)));
        StandInDevice.Touch(MotionEventActions.Up, x, y);
        Assert.Equal(new[] { "b1" }, pressed);
        Assert.True(Dark(Shot().GetPixel(p.X + 3, (int)y)));

        StandInDevice.Touch(MotionEventActions.Down, x, y);
        StandInDevice.Touch(MotionEventActions.Move, x, y + p.Height);
        Assert.False(button.IsPressed);
        StandInDevice.Touch(MotionEventActions.Up, x, y + p.Height);
        Assert.Single(pressed);
    }

    [Fact]
    public void ButtonImagesComeBackFromTheSizeCache()
    {
        var menu = Launch(Config(2, 0));
        var p = menu.TopSubMenuView.ChildMenuButtonViews[1].ViewModel.PositionAndSize;
        var file = Directory.GetFiles(Path.Combine(Personal, "MenuButtonImages"), $"main_*_{p.Width}x{p.Height}_3.sizecache").Single();
        Assert.Equal(3L * p.Width * p.Height * 4, new FileInfo(file).Length);
        // Every image of the file becomes opaque red (ARGB 0xFFFF0000, little-endian ints).
        File.WriteAllBytes(file, Enumerable.Repeat(new byte[] { 0, 0, 0xFF, 0xFF }, 3 * p.Width * p.Height).SelectMany(b => b).ToArray());

        Launch(Config(2, 0), keepCache: true);
        Assert.Equal(SKColors.Red, At(Shot(), p, 0.5, 0.5));

        // A renamed button makes another cache: the menu is drawn anew.
        Launch(Config(2, 0).Replace("text=\"b2\"", "text=\"Returns\""), keepCache: true);
        Assert.NotEqual(SKColors.Red, At(Shot(), p, 0.5, 0.5));
    }

    [Fact]
    public void BackButtonIsDrawnAtItsPlaceOnALaterPageAndReopeningKeepsThePage()
    {
        var menu = Launch(Config(2, 80)); // Stock has 7 pages
        TapOn(menu.TopSubMenuView.ChildMenuButtonViews[0].ViewModel.PositionAndSize);
        StandInDevice.DrawFrames();
        var stock = menu.TopSubMenuView;
        Assert.Equal(7, stock.ViewModel.LayoutResults.NumberOfPages);
        var page1 = Shot();
        StandInDevice.Swipe(800, 1500, 200, 1500);
        StandInDevice.DrawFrames();
        Assert.Equal(2, stock.ViewModel.CurrentPage);
        var page2 = StandInDevice.Screenshot();
        // The title strip, back button included, is the same on every page.
        var strip = SKBitmap.Decode(page2);
        for (int y = 0; y < stock.ViewModel.TitleHeight; y += 2)
        {
            for (int x = 0; x < StandInDevice.ScreenWidth; x += 2)
            {
                Assert.Equal(page1.GetPixel(x, y), strip.GetPixel(x, y));
            }
        }

        TapOn(stock.BackButtonView.ViewModel.PositionAndSize);
        StandInDevice.DrawFrames();
        Assert.Single(menu.SubMenuViews);
        TapOn(menu.TopSubMenuView.ChildMenuButtonViews[0].ViewModel.PositionAndSize);
        StandInDevice.DrawFrames();
        Assert.Equal(page2, StandInDevice.Screenshot());
    }
}
