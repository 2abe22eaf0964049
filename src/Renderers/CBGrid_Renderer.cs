/*
 * Android renderer for CBGrid with two jobs. When the grid raises OnMeasureColumns, it measures
 * heading and cell text with the real Android fonts. It also turns raw touches into scroll, tap
 * and long-press calls on the grid. OnElementChanged wires both: it subscribes to the grid's event
 * and builds a gesture detector whose listener converts native pixel positions into the grid's
 * Forms units before calling ScrollStartedAt, ScrollMovedBy, Tapped or LongPress.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using ElteNex.Data;
using ElteNex.Droid.Renderers;
using ElteNex.TransactionControls;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CBGrid), typeof(CBGrid_Renderer))]
namespace ElteNex.Droid.Renderers
{
	public class CBGrid_Renderer : ViewRenderer
	{

		GestureDetector gestureDetector;
		CBGestureListener gestureListener;

		public CBGrid_Renderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
		{
			base.OnElementChanged(e);

			// Unhook from a replaced element first, so it no longer calls into this renderer and
			// touches are not fed to the detector twice.
			if (e.OldElement != null)
			{
				((e.OldElement) as CBGrid).OnMeasureColumns -= CbGrid_OnMeasureColumns;
				this.GenericMotion -= HandleGenericMotion;
				this.Touch -= HandleTouch;
			}

			if (this.Element != null)
			{
				((this.Element) as CBGrid).OnMeasureColumns += CbGrid_OnMeasureColumns;

				// A new listener and detector are built for each element, so no gesture state is
				// shared between grids.
				this.gestureListener = new CBGestureListener(this, ((CBGrid)this.Element));
				this.gestureDetector = new GestureDetector(this.gestureListener);

				this.GenericMotion += HandleGenericMotion;

				this.Touch += HandleTouch;
			}
		}

		void HandleTouch(object sender, TouchEventArgs e)
		{

			this.gestureDetector.OnTouchEvent(e.Event);
		}
		void HandleGenericMotion(object sender, GenericMotionEventArgs e)
		{
		}

		/// <summary>
		/// Writes HeadingWidth and MaxDataWidth into each column config in place. Both are pixel
		/// widths measured with Paint objects set up from the grid's font options.
		/// </summary>
		void CbGrid_OnMeasureColumns(List<CBGridColumn> columnConfigs, List<RunningDataRecord> records, CBGridOptions gridOptions)
		{

			// The platform font name must have the form asset path, then '#', then family; only
			// the part before '#' is loaded as an asset. A name without '#' makes IndexOf return
			// -1 and Substring throw.
			var fontAssetPath = gridOptions.PlatformSpecificHeadingFontFamilyName.Substring(0, gridOptions.PlatformSpecificHeadingFontFamilyName.IndexOf('#'));
			AssetManager assetsHeading = this.Context.ApplicationContext.Assets;

			//this could lead to some performance issue with huge amount of records we need to fix it if that happened

			TextView txtVHeading = new TextView(this.Context);
			txtVHeading.Typeface = Android.Graphics.Typeface.CreateFromAsset(assetsHeading, fontAssetPath);
			// The size is set in raw pixels, so MeasureText results are in the native view's pixel
			// units. HeadingFontSize must hold a value, or reading Value throws.
			txtVHeading.SetTextSize(Android.Util.ComplexUnitType.Px, (float)gridOptions.HeadingFontSize.Value);
			Android.Graphics.Paint paintHeading = txtVHeading.Paint;

			var fontAssetPathData = gridOptions.PlatformSpecificDataFontFamilyName.Substring(0, gridOptions.PlatformSpecificDataFontFamilyName.IndexOf('#'));
			AssetManager assetsData = this.Context.ApplicationContext.Assets;

			TextView txtVData = new TextView(this.Context);
			txtVData.Typeface = Android.Graphics.Typeface.CreateFromAsset(assetsData, fontAssetPathData);
			txtVData.SetTextSize(Android.Util.ComplexUnitType.Px, (float)gridOptions.DataFontSize.Value);
			Android.Graphics.Paint paintData = txtVData.Paint;


			if (columnConfigs != null)
			{
				foreach (var col in columnConfigs)
				{

					if (col.Heading != null && col.Heading != "")
					{
						// Ceiling rounds a fractional width up and 4 pixels are added, so a
						// measured 52.3 becomes 57.
						col.HeadingWidth = (int)Math.Ceiling(paintHeading.MeasureText(col.Heading)) + 4; //Fugly hack to match with our width
					}
					else
					{
						// A column with a null or empty heading gets a fixed 35-pixel heading
						// width.
						col.HeadingWidth = 35;
					}


					// Starts below any real text width. With no records, or for an image column,
					// MaxDataWidth ends as ceil(-10) + 4 = -6.
					var maxValue = -10.0;
					if (col.Type != CBGridColumn.CBGridColumnType.Image)
					{
						foreach (var record in records)
						{

							if (col.Type != CBGridColumn.CBGridColumnType.Image)
							{
								var val = "";
								if (record.Values.ContainsKey(col.FieldName))
								{
									// The cast requires each stored value to be a string.
									val = (string)record.Values[col.FieldName];
								}
								else
								{
									// A record without the field is measured by its placeholder,
									// for example "[Name]" for field Name.
									val = $"[{col.FieldName}]";
								}
								var textWidth = paintData.MeasureText(val);
								if (textWidth > maxValue)
								{
									maxValue = textWidth;
								}
							}
						}
					}
					col.MaxDataWidth = (int)Math.Ceiling(maxValue) + 4;

				}
			}

		}

		//class to detect the drag
		private class CBGestureListener : GestureDetector.SimpleOnGestureListener
		{
			View parentView;
			CBGrid parentGrid;
			int msgNr = 0;
			public CBGestureListener(View parentView, CBGrid parent)
			{
				this.parentView = parentView;
				this.parentGrid = parent;
			}
			public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
			{
				// The ratio of Forms size to native size converts pixel distances into Forms
				// units. For example, a 1000-pixel view shown as 400 Forms units gives 0.4, so a
				// 50-pixel move becomes 20.
				var ratioX = (this.parentGrid.Width / this.parentView.Width);
				var ratioY = (this.parentGrid.Height / this.parentView.Height);

				var dX = (double)distanceX * ratioX;
				var dY = (double)distanceY * ratioY;

				// Android gives distance as previous position minus new position, so it is negated
				// to follow the finger's direction.
				this.parentGrid.ScrollMovedBy(-dX, -dY);
				return base.OnScroll(e1, e2, distanceX, distanceY);

			}

			public override bool OnDown(MotionEvent e)
			{
				var point = ConvertCoords(e.GetX(), e.GetY());

				// Each touch-down gives the grid a new start point for the scroll deltas that
				// follow.
				this.parentGrid.ScrollStartedAt((double)point.X, (double)point.Y);
				return base.OnDown(e);
			}

			public override bool OnSingleTapConfirmed(MotionEvent e)
			{
				var point = ConvertCoords(e.GetX(), e.GetY());

				// The detector confirms a single tap only after ruling out a double tap.
				this.parentGrid.Tapped((double)point.X, (double)point.Y);
				return base.OnSingleTapConfirmed(e);
			}

			public override void OnLongPress(MotionEvent e)
			{
				var point = ConvertCoords(e.GetX(), e.GetY());
				this.parentGrid.LongPress((double)point.X, (double)point.Y);
				base.OnLongPress(e);
			}


			//On some devices (Android 5.x for instance the relation between a view and it's native counter part
			//is 1.15,1.15 instead of 1 so we need to calculate the offset as well
			//maybe has something to do with screen resolutions soft buttons
			private Android.Graphics.PointF ConvertCoords(float x, float y)
			{
				var mViewHeight = ((Xamarin.Forms.VisualElement)this.parentGrid).Width;
				var CanvasHeight = this.parentView.Width;
				// The same Forms-to-native ratio as in OnScroll, applied here to absolute touch
				// positions instead of deltas.
				float scaleFactorX = (float)(((Xamarin.Forms.VisualElement)this.parentGrid).Width / parentView.Width);
				float scaleFactorY = (float)(((Xamarin.Forms.VisualElement)this.parentGrid).Height / parentView.Height);

				var _x = x * scaleFactorX;
				var _y = y * scaleFactorY;

				return new Android.Graphics.PointF(_x, _y);
			}

		}

	}
}
