/*
 * Keeps the grid's columns, records and options, and re-measures the columns whenever one of them
 * is replaced, once all three are present. The OnMeasureColumns handler fills each column's
 * measured widths, and then each final Width is chosen. Scrolling is tracked as a start offset
 * plus the summed finger movement, clamped to the content. Taps and long presses map a y position
 * to a record using the heading and row heights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteNex.Data;
using Xamarin.Forms;

namespace ElteNex.TransactionControls
{
	// A grid of records under fixed headings. Its renderer measures the columns' text; gestures scroll, select and long press.
	public class CBGrid : View
	{
		public delegate void MeasureColumnsHandler(List<CBGridColumn> columnConfigs, List<RunningDataRecord> records, CBGridOptions gridOptions);
		public event MeasureColumnsHandler OnMeasureColumns;
		public event EventHandler<RunningDataRecord> RecordLongPressed;

		List<CBGridColumn> columnConfigs;
		List<RunningDataRecord> records;
		CBGridOptions options;
		/// <summary>
		/// startX and startY hold the scroll offsets at the start of a drag. movedX and movedY sum
		/// the drag's deltas since then.
		/// </summary>
		double startX, startY, movedX, movedY;

		public List<CBGridColumn> ColumnConfigs { get => columnConfigs; set { columnConfigs = value; MeasureColumns(); } }
		public List<RunningDataRecord> Records { get => records; set { records = value; MeasureColumns(); } }
		public CBGridOptions Options { get => options; set { options = value; MeasureColumns(); } }
		public double ScrollX { get; private set; }
		public double ScrollY { get; private set; }

		void MeasureColumns()
		{
			// If any one of the three is replaced while another is still null, nothing is
			// measured.
			if (columnConfigs == null || records == null || options == null) return;
			OnMeasureColumns?.Invoke(columnConfigs, records, options);
			// A positive RequestedWidth wins. Otherwise the wider of the heading and the data is
			// used: a heading of 60 and data of 90 gives 90.
			foreach (var col in columnConfigs)
				col.Width = col.RequestedWidth > 0 ? col.RequestedWidth : Math.Max(col.HeadingWidth, col.MaxDataWidth);
		}

		public void ScrollStartedAt(double x, double y)
		{
			// x and y are ignored; the drag starts from the current scroll offsets.
			startX = ScrollX;
			startY = ScrollY;
			movedX = movedY = 0;
		}

		// dx, dy: how far the finger moved; the content follows it, kept within its size.
		public void ScrollMovedBy(double dx, double dy)
		{
			movedX += dx;
			movedY += dy;
			// Movement still accumulates while nothing is loaded, so the offsets catch up on the
			// next move after loading.
			if (columnConfigs == null || records == null || options == null) return;
			var contentWidth = columnConfigs.Sum(c => c.Width);
			var contentHeight = records.Count * options.DataHeight.Value;
			// Offset = start − movement, clamped between 0 and content − view. For example, start
			// 0, movement −150, content 500 and view 300 gives min(150, 200) = 150. When the
			// content is narrower than the view, Max keeps the offset at 0.
			ScrollX = Math.Max(0, Math.Min(startX - movedX, contentWidth - Width));
			// The visible data area is the control's height less the heading row.
			ScrollY = Math.Max(0, Math.Min(startY - movedY, contentHeight - (Height - options.HeadingHeight.Value)));
		}

		public void Tapped(double x, double y)
		{
			var record = RecordAt(y);
			if (record == null) return;
			// Single selection: only the tapped record keeps IsSelected. A tap that misses every
			// row changes nothing.
			foreach (var r in records) r.IsSelected = r == record;
		}

		public void LongPress(double x, double y)
		{
			var record = RecordAt(y);
			if (record != null) RecordLongPressed?.Invoke(this, record);
		}

		RunningDataRecord RecordAt(double y)
		{
			// Touches on the heading row hit no record.
			if (records == null || options == null || y < options.HeadingHeight) return null;
			// The row is (y − heading + ScrollY) / row height, truncated. For example, y 130,
			// heading 40, scroll 20 and row height 40 give 110 / 40 = 2, which is the third
			// record.
			var index = (int)((y - options.HeadingHeight.Value + ScrollY) / options.DataHeight.Value);
			// A point below the last row gives null.
			return index < records.Count ? records[index] : null;
		}
	}
}
