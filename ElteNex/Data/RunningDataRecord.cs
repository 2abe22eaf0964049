using System.Collections.Generic;
using ElteNex.TransactionControls;

namespace ElteNex.Data
{
	// One row of a grid: its field values by field name, and whether it is selected.
	public class RunningDataRecord
	{
		public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
		public bool IsSelected { get; set; }

		public CBDataGridImageData GetIconValue(string fieldName)
		{
			return Values.TryGetValue(fieldName, out var value) ? value as CBDataGridImageData : null;
		}
	}
}
