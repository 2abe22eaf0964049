/*
 * Drives a CBDataGrid shown on the device through RendererTests.Show and checks its Android views,
 * its pixels and its events. Open builds three columns, the last a MappedImage column whose red
 * PNG icon is put on every record, shows the grid, then sets Records and routes the four events
 * into log before drawing one frame. Rows are found by y alone: the heading takes the first 60 px
 * and row i is centred at RowY(i). Texts walks the view tree, so headings and cells are read in
 * view order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.Views;
using Android.Widget;
using ElteNex.Data;
using ElteNex.TransactionControls;
using SkiaSharp;
using Xunit;
using static RendererTests;

public class DataGridTests
{
	// 60 px headings and rows; pxFactor is 100dp at density 3 / 100 = 3.
	const int Row = 60, Factor = 3;

	/// <summary>
	/// A 12x12 red square encoded as PNG and then Base64, so the icon cell can be found by its
	/// pixel colour.
	/// </summary>
	static readonly string Red = Convert.ToBase64String(SKImage.FromBitmap(Solid(SKColors.Red)).Encode(SKEncodedImageFormat.Png, 100).ToArray());

	static SKBitmap Solid(SKColor c) { var b = new SKBitmap(12, 12); b.Erase(c); return b; }

	CBDataGrid grid;
	Probe probe;
	readonly List<string> log = new List<string>();

	void Open(params RunningDataRecord[] records)
	{
		var icon = new CBDataGridImageData { Type = CBDataGridImageData.ImageType.Base64, Base64String = Red };
		// Every record gets the same icon object that IconImageDataList holds, so the mapped
		// column can look it up.
		foreach (var r in records) r.Values["icon"] = icon;
		grid = new CBDataGrid
		{
			ColumnConfigs = new List<CBGridColumn>
			{
				new CBGridColumn { Heading = "Name", FieldName = "name" },
				new CBGridColumn { Heading = "Qty", FieldName = "qty" },
				new CBGridColumn { Heading = "", FieldName = "icon", Type = CBGridColumn.CBGridColumnType.MappedImage },
			},
			Options = new CBGridOptions { HeadingHeight = Row, DataHeight = Row },
			IconImageDataList = new List<CBDataGridImageData> { icon },
		};
		probe = Show(grid);
		// Records arrive once the grid is on its page, as from the app's data.
		grid.Records = records.ToList();
		grid.Selected += (s, r) => log.Add("sel " + r.Values["name"]);
		grid.DeSelected += (s, r) => log.Add("desel " + r.Values["name"]);
		grid.DoubleTapped += (s, r) => log.Add("double " + r.Values["name"]);
		grid.LongPressed += (s, r) => log.Add("long " + r.Values["name"]);
		StandInDevice.DrawFrames(1);
	}

	/// <summary>
	/// Depth-first walk that yields a view and then each descendant in child order, which puts the
	/// headings first and then the cells row by row.
	/// </summary>
	static IEnumerable<View> Tree(View v) =>
		new[] { v }.Concat(v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => Tree(g.GetChildAt(i))) : new View[0]);

	List<TextView> Texts => Tree(probe.Control).OfType<TextView>().ToList();
	List<TextView> Headings => Texts.Take(3).ToList();
	/// <summary>
	/// Skips the three headings and takes every second cell, the Name column, since each row shows
	/// two text cells and the icon cell adds no TextView.
	/// </summary>
	IEnumerable<string> FirstColumn => Texts.Skip(3).Where((t, i) => i % 2 == 0).Select(t => t.Text);

	/// <summary>
	/// Heading height plus i rows plus half a row: row 0 gives 60 + 0 + 30 = 90.
	/// </summary>
	static float RowY(int i) => Row + i * Row + Row / 2;

	[Fact]
	public void BuiltFromRecords()
	{
		Open(Rec("name", "Apple", "qty", "12"), Rec("name", "Banana split"), Rec("name", "Fig", "qty", "3"));
		var cols = grid.ColumnConfigs;
		Assert.Equal(new[] { "Name", "Qty", "" }, Headings.Select(t => t.Text));
		Assert.True(Headings[0].Left < Headings[1].Left && Headings[1].Left < Headings[2].Left);

		using (var font = SKTypeface.FromFile(Path.Combine(StandInDevice.AppFolder, "Assets", "Fonts", "DejaVuSans.ttf")))
		using (var p = new SKPaint { Typeface = font, TextSize = 14 })
		{
			// Text width at size 14, scaled by the density factor, rounded up and padded by 15;
			// the column then adds 10 to the widest of its heading and its cells.
			int W(string s) => (int)Math.Ceiling(p.MeasureText(s) * Factor) + 15;
			Assert.Equal(Math.Max(W("Name"), W("Banana split")) + 10, cols[0].Width);
			// A record with no qty shows "[qty]", so that placeholder counts toward the column's
			// width.
			Assert.Equal(Math.Max(W("Qty"), W("[qty]")) + 10, cols[1].Width);
		}
		// The last column fills the rest of the grid's width.
		Assert.Equal(360 * Factor, Headings[2].Right);
		// Cells come row by row, Name then Qty, with "[qty]" for Banana split's missing field.
		Assert.Equal(new[] { "Apple", "12", "Banana split", "[qty]", "Fig", "3" }, Texts.Skip(3).Select(t => t.Text));

		using (var shot = Shot())
		{
			// Three pixels in from the end of the Name column is background, not text; rows
			// alternate white and light grey (211, 211, 211).
			int x = cols[0].Width - 3;
			Assert.Equal(SKColors.White, shot.GetPixel(x, (int)RowY(0)));
			Assert.Equal(new SKColor(211, 211, 211), shot.GetPixel(x, (int)RowY(1)));
			Assert.Equal(SKColors.White, shot.GetPixel(x, (int)RowY(2)));
			// The middle of the icon column on row 1 is red, showing the Base64 icon was decoded
			// and drawn.
			Assert.Equal(SKColors.Red, shot.GetPixel(cols[0].Width + cols[1].Width + cols[2].Width / 2, (int)RowY(1)));
		}
	}

	// An icon named after no drawable is left out of the map, and its cell stays empty.
	[Fact]
	public void IconNamedAfterNoDrawableLeavesItsCellEmpty()
	{
		Open(Rec("name", "Apple"));
		var missing = new CBDataGridImageData { Type = CBDataGridImageData.ImageType.FileName, FileName = "nosuchicon" };
		// The image list and the records are both replaced after Open, so the grid rebuilds with
		// only the FileName icon that matches no drawable.
		grid.IconImageDataList = new List<CBDataGridImageData> { missing };
		grid.Records = new List<RunningDataRecord> { Rec("name", "Fig", "icon", missing) };
		StandInDevice.DrawFrames(1);
		var cols = grid.ColumnConfigs;
		Assert.Equal(new[] { "Fig" }, FirstColumn);
		using (var shot = Shot())
			Assert.Equal(SKColors.White, shot.GetPixel(cols[0].Width + cols[1].Width + cols[2].Width / 2, (int)RowY(0)));
	}

	[Fact]
	public void SingleSelect()
	{
		Open(Rec("name", "A"), Rec("name", "B"));
		StandInDevice.Tap(100, RowY(0));
		using (var shot = Shot())
			Assert.Equal(SKColors.Blue, shot.GetPixel(grid.ColumnConfigs[0].Width - 3, (int)RowY(0)));
		// Tapping B deselects A first, which is why "desel A" comes before "sel B" in the log.
		StandInDevice.Tap(100, RowY(1));
		// A second tap within 350 ms is a double tap; a slower one changes nothing.
		StandInDevice.AdvanceClock(400);
		StandInDevice.Touch(MotionEventActions.Down, 100, RowY(1));
		StandInDevice.Touch(MotionEventActions.Up, 100, RowY(1));
		StandInDevice.AdvanceClock(200);
		StandInDevice.Touch(MotionEventActions.Down, 100, RowY(1));
		StandInDevice.Touch(MotionEventActions.Up, 100, RowY(1));
		// A slow tap on a row that is already selected raises nothing, so single select never
		// toggles off.
		StandInDevice.AdvanceClock(400);
		StandInDevice.Tap(100, RowY(1));
		Assert.Equal(new[] { "sel A", "desel A", "sel B", "double B" }, log);
		Assert.Equal(new[] { "B" }, grid.SelectedRecords.Select(r => r.Values["name"]));
	}

	[Fact]
	public void MultiSelect()
	{
		Open(Rec("name", "A"), Rec("name", "B"), Rec("name", "C"));
		// With IsMultiSelect on, a tap toggles only its own row and a long press selects as well
		// as raising LongPressed; pressing an already selected row raises only LongPressed.
		grid.GridReference.IsMultiSelect = true;
		StandInDevice.Tap(100, RowY(0));
		StandInDevice.Tap(100, RowY(1));
		StandInDevice.Tap(100, RowY(0));
		StandInDevice.LongPress(100, RowY(2));
		StandInDevice.LongPress(100, RowY(1));
		Assert.Equal(new[] { "sel A", "sel B", "desel A", "sel C", "long C", "long B" }, log);
		Assert.Equal(new[] { "B", "C" }, grid.SelectedRecords.Select(r => r.Values["name"]));
	}

	[Fact]
	public void HeadingTapSortsAndASecondTapReverses()
	{
		Open(Rec("name", "Pear", "qty", "2"), Rec("name", "Apple", "qty", "3"), Rec("name", "Fig", "qty", "1"));
		// A tap at y 30 lands inside the Name heading and sorts by that column; the second tap
		// reverses it, and the Qty heading sorts by quantity, 1, 2, 3.
		StandInDevice.Tap(20, Row / 2);
		Assert.Equal(new[] { "Apple", "Fig", "Pear" }, FirstColumn);
		StandInDevice.Tap(20, Row / 2);
		Assert.Equal(new[] { "Pear", "Fig", "Apple" }, FirstColumn);
		StandInDevice.Tap(grid.ColumnConfigs[0].Width + 20, Row / 2);
		Assert.Equal(new[] { "Fig", "Pear", "Apple" }, FirstColumn);
	}

	[Fact]
	public void OptionsChangeReLaysTheHeadings()
	{
		Open(Rec("name", "A"));
		int before = grid.ColumnConfigs[0].Width;
		// A larger heading font and height widen the first column, and the heading view takes both
		// the new width and the new height.
		grid.Options = new CBGridOptions { HeadingFontSize = 30, HeadingHeight = 90, DataHeight = Row };
		StandInDevice.DrawFrames(1);
		Assert.True(grid.ColumnConfigs[0].Width > before);
		Assert.Equal(grid.ColumnConfigs[0].Width, Headings[0].Width);
		Assert.Equal(90, Headings[0].Height);
		Assert.Equal(30 * 3, Headings[0].TextSize); // 30 sp at density 3
	}

	[Fact]
	public void DisposeEmptiesTheControl()
	{
		Open(Rec("name", "A"));
		// After Dispose no text views remain and a tap where a row was raises no event.
		grid.Dispose();
		Assert.True(grid.IsDisposed);
		Assert.Empty(Texts);
		StandInDevice.Tap(100, RowY(0));
		Assert.Empty(log);
	}
}
