/*
 * Android renderer that hosts a CBDrawingPanel for CBSignatureSketchArea. It exposes the panel to
 * the shared control by assigning delegates on the element: clear, blank check, redraw on size
 * change and PNG export. The export returns the raw drawing and, when a background colour string
 * is set, a second PNG with that colour painted under the drawing, both as Base64 text.
 */
using Android.Content;
using Android.Graphics;
using ElteNex.Droid.Renderers;
using ElteNex.TransactionControls;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SD = Android;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CBSignatureSketchArea), typeof(CBSignatureSketchArea_Renderer))]
namespace ElteNex.Droid.Renderers
{
	public class CBSignatureSketchArea_Renderer : ViewRenderer<CBSignatureSketchArea, CBDrawingPanel>
	{

		public CBSignatureSketchArea_Renderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<CBSignatureSketchArea> args)
		{
			base.OnElementChanged(args);

			// The native panel is created once and seeded with the element's initial image; later
			// calls reuse it.
			if (this.Control == null)
			{
				CBDrawingPanel customNativeControl = new CBDrawingPanel(this.Context);
				customNativeControl.InitialImageAsBase64String = this.Element.InitialImageAsBase64String;

				SetNativeControl(customNativeControl);
			}

			// These delegates read Control when they are invoked, so they act on whichever native
			// panel is current then.
			this.Element.ClearSignature = () => Control.Clear();

			this.Element.GetPngImagesAsBase64 = GetPngImagesAsBase64Strings;
			this.Element.IsBlank = () => Control.IsBlank;

			this.Element.OnSizeChanged = () => Control.Redraw();
		}

		async Task<CBSignatureCaptureControl.SignatureBase64Data> GetPngImagesAsBase64Strings()
		{
			try
			{
				//get the raw image
				var rawBmp = this.Control.GetContentAsBitmap();
				var stream = new MemoryStream();
				// PNG is lossless, so the quality value 70 does not change the output.
				rawBmp.Compress(Bitmap.CompressFormat.Png, 70, stream);
				var array = stream.ToArray();
				var nr = new CBSignatureCaptureControl.SignatureBase64Data();
				var val = Convert.ToBase64String(array);
				nr.RawSignature = val;

				stream = null;
				array = null;

				// With no background colour, both fields carry the same Base64 string.
				if (String.IsNullOrEmpty(this.Element.ImageBackgroundColorStr))
				{
					nr.SignatureWithBackground = nr.RawSignature;
				}
				else
				{
					//get a copy of the raw image with background set
					var color = Xamarin.Forms.Color.FromHex(this.Element.ImageBackgroundColorStr);
					// Forms colour channels are doubles from 0 to 1 and are scaled to 0 to 255
					// below; for example, 0.5 becomes 127 after truncation.
					var xColor = (double)color.R;
					var yColor = (double)color.G;
					var zColor = (double)color.B;

					var workingBmp = rawBmp.Copy(Bitmap.Config.Argb8888, true);

					//Erase the bitmap and give it a new color
					Color bgColor = Android.Graphics.Color.Argb(255, (int)(xColor * 255), (int)(yColor * 255), (int)(zColor * 255));
					// The mutable copy is first filled with the solid opaque colour.
					workingBmp.EraseColor((int)bgColor);

					Canvas canvas = new Canvas(workingBmp);
					// The original drawing is painted over the fill at its own position with the
					// identity matrix, so its transparent pixels show the background.
					canvas.DrawBitmap(rawBmp, new Matrix(), null);

					stream = new MemoryStream();
					workingBmp.Compress(Bitmap.CompressFormat.Png, 70, stream);
					array = stream.ToArray();

					nr.SignatureWithBackground = Convert.ToBase64String(array);
					array = null;
					stream = null;
				}

				rawBmp = null;

				return nr;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}

}
