using Xamarin.Forms;

namespace ElteNex.TransactionControls
{
	// Signature capture; holds the PNG images (Base64) that its sketch area gives.
	public class CBSignatureCaptureControl : ContentView
	{
		public class SignatureBase64Data
		{
			public string RawSignature { get; set; }
			public string SignatureWithBackground { get; set; }
		}
	}
}
