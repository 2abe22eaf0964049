using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElteNex.TransactionControls
{
	// A signature pad. Its renderer hands it the delegates that reach the drawing panel.
	public class CBSignatureSketchArea : View
	{
		public string InitialImageAsBase64String { get; set; }
		public string ImageBackgroundColorStr { get; set; }

		public Action ClearSignature { get; set; }
		public Func<bool> IsBlank { get; set; }
		public Func<Task<CBSignatureCaptureControl.SignatureBase64Data>> GetPngImagesAsBase64 { get; set; }
		public Action OnSizeChanged { get; set; }

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			OnSizeChanged?.Invoke();
		}
	}
}
