using System.Collections.Generic;
using ElteNex.Data;
using Xamarin.Forms;

namespace ElteNex.TransactionControls
{
	// Browses its records one at a time: a swipe left shows the next, a swipe right the previous.
	public class CBBrowseDataPanel : View
	{
		List<RunningDataRecord> records;
		public List<RunningDataRecord> Records { get => records; set { records = value; RecordIndex = 0; } }
		public int RecordIndex { get; private set; }

		public void SwipedLeft()
		{
			if (records != null && RecordIndex < records.Count - 1) RecordIndex++;
		}

		public void SwipedRight()
		{
			if (RecordIndex > 0) RecordIndex--;
		}
	}
}
