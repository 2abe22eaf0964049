/*
 * Holds the grid's columns, options and records. Each setter raises PropertyChanged with the
 * property's name, so the renderer can redraw. The renderer reports heading clicks, selections,
 * double taps and long presses back through the public methods. Those methods update the sort
 * order or SelectedRecords and then raise the matching events. Dispose only marks IsDisposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ElteNex.Data;
using Xamarin.Forms;

namespace ElteNex.TransactionControls
{
	// A data grid drawn natively by its renderer: sorts by a tapped heading, keeps the selection and tells the app.
	public class CBDataGrid : View, IDisposable
	{
		List<CBGridColumn> columnConfigs;
		CBGridOptions options;
		List<RunningDataRecord> records;
		bool isDisposed;
		CBGridColumn sortColumn;
		/// <summary>
		/// The sort state lives in the control, so the next heading click knows which column and
		/// which direction were used last.
		/// </summary>
		bool sortDescending;

		public List<CBGridColumn> ColumnConfigs { get => columnConfigs; set => Set(ref columnConfigs, value); }
		public CBGridOptions Options { get => options; set => Set(ref options, value); }
		public List<RunningDataRecord> Records { get => records; set => Set(ref records, value); }
		public bool IsDisposed { get => isDisposed; private set => Set(ref isDisposed, value); }
		public CBDataGridReference GridReference { get; } = new CBDataGridReference();
		public List<CBDataGridImageData> IconImageDataList { get; set; }
		public List<RunningDataRecord> SelectedRecords { get; } = new List<RunningDataRecord>();

		public event EventHandler<RunningDataRecord> Selected, DeSelected, DoubleTapped, LongPressed;

		/// <summary>
		/// CallerMemberName fills name with the calling property, such as Records, so each setter
		/// reports its own change.
		/// </summary>
		void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			field = value;
			OnPropertyChanged(name);
		}

		// Sorts by the column's text; a second click on the same column reverses the order.
		public void ClickedOnColumnHeading(CBGridColumn column)
		{
			// A first click on a column sorts ascending, and each click on the same column flips
			// the direction. A different column starts ascending again. For example, clicks on A,
			// A, B give ascending, descending, ascending.
			sortDescending = column == sortColumn && !sortDescending;
			sortColumn = column;
			// The column and direction are recorded even when there are no records, so the next
			// click on that column flips from this state.
			if (records == null) return;
			// Non-string values, and records without the field, get a null key. LINQ orders null
			// before any string when ascending.
			Func<RunningDataRecord, string> key = r => r.Values.TryGetValue(column.FieldName, out var v) ? v as string : null;
			// A new sorted list goes through the setter, so the renderer is notified.
			// SelectedRecords still refers to the same record objects.
			Records = (sortDescending ? records.OrderByDescending(key) : records.OrderBy(key)).ToList();
		}

		public void RecordSelected(RunningDataRecord record)
		{
			// The Contains check keeps duplicates out of SelectedRecords, but Selected still fires
			// when a record is selected again.
			if (!SelectedRecords.Contains(record)) SelectedRecords.Add(record);
			Selected?.Invoke(this, record);
		}

		public void RecordDeSelected(RunningDataRecord record)
		{
			// List.Remove only returns false for a record that is not in the list, and DeSelected
			// fires anyway.
			SelectedRecords.Remove(record);
			DeSelected?.Invoke(this, record);
		}

		public void RecordDoubleTapped(RunningDataRecord record) => DoubleTapped?.Invoke(this, record);

		public void LongPressOnRecord(RunningDataRecord record) => LongPressed?.Invoke(this, record);

		/// <summary>
		/// Only flips IsDisposed, which raises PropertyChanged. Event handlers stay attached.
		/// </summary>
		public void Dispose() => IsDisposed = true;
	}

	// What the data grid was set up with.
	public class CBDataGridReference
	{
		public bool IsMultiSelect { get; set; }
	}
}
