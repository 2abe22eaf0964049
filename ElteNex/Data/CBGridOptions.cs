/*
 * Default styling for grid headings and data rows, held by CBGrid and CBDataGrid and read by their
 * renderers.
 */
using Xamarin.Forms;

namespace ElteNex.Data
{
	// How a grid looks. Font names are "asset path#family"; sizes, heights and padding as the renderers use them.
	public class CBGridOptions
	{
		public string PlatformSpecificHeadingFontFamilyName { get; set; } = "Fonts/DejaVuSans.ttf#DejaVu Sans";
		public string PlatformSpecificDataFontFamilyName { get; set; } = "Fonts/DejaVuSans.ttf#DejaVu Sans";
		public double? HeadingFontSize { get; set; } = 14;
		public double? DataFontSize { get; set; } = 14;
		/// <summary>
		/// CBGrid reads HeadingHeight and DataHeight with .Value for row hit-testing and scroll
		/// clamping, so both must be set whenever a CBGrid uses these options; HorizPadding and the
		/// font sizes are nullable in the same way.
		/// </summary>
		public int? HeadingHeight { get; set; } = 40;
		public int? DataHeight { get; set; } = 40;
		public int? HorizPadding { get; set; } = 5;
		public bool HeadingFontIsBold { get; set; }
		public bool DataFontIsBold { get; set; }
		public Color HeadingTextColourAsColor { get; set; } = Color.White;
		public Color HeadingBackgroundColourAsColor { get; set; } = Color.DarkBlue;
		public Color DataTextColourAsColor { get; set; } = Color.Black;
		public Color DataBackgroundColourEvensAsColor { get; set; } = Color.White;
		public Color DataBackgroundColourOddsAsColor { get; set; } = Color.LightGray;
		public Color DataTextColourSelectedAsColor { get; set; } = Color.White;
		public Color DataBackgroundColourSelectedAsColor { get; set; } = Color.Blue;
	}
}
