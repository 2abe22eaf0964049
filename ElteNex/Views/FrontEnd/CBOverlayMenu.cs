using Xamarin.Forms;

namespace ElteNex.Views.FrontEnd
{
	// An overlay menu with a rounded bottom-left corner; a click on its background closes it.
	public abstract class CBOverlayMenu : ContentView
	{
		public double CornerRadius { get; set; }

		public void ClickedOnBackground(int x, int y)
		{
			IsVisible = false;
		}
	}

	public class SessionOverlayMenu : CBOverlayMenu { }

	public class SettingsOverlayMenu : CBOverlayMenu { }
}
