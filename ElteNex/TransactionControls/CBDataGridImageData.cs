namespace ElteNex.TransactionControls
{
	// An icon for a data grid cell: Base64 image data, or a drawable resource by file name.
	public class CBDataGridImageData
	{
		public enum ImageType { Base64, FileName }

		public ImageType Type { get; set; }
		public string Base64String { get; set; }
		public string FileName { get; set; }
	}
}
