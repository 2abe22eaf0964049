using Xamarin.Forms;

namespace ElteNex.GraphicsTestControls
{
	// The graphics benchmark view; its renderer draws the animated layers under TitleText.
	public class GraphicsTestControl1 : View
	{
		public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(GraphicsTestControl1));

		public string TitleText
		{
			get => (string)GetValue(TitleTextProperty);
			set => SetValue(TitleTextProperty, value);
		}
	}
}
