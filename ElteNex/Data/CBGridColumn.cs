namespace ElteNex.Data
{
	// A grid column: what it shows and the widths its renderer measures for it.
	public class CBGridColumn
	{
		public enum CBGridColumnType { Text, Image, MappedImage }
		public enum CBGridColumnAlignment { Left, Right }

		public string Heading { get; set; }
		public string FieldName { get; set; }
		public string Name { get; set; }
		public CBGridColumnType Type { get; set; }
		public CBGridColumnAlignment Alignment { get; set; }
		public int HeadingWidth { get; set; }
		public int MaxDataWidth { get; set; }
		public int TextWidth { get; set; }
		public int Width { get; set; }
		public int RequestedWidth { get; set; }
	}
}
