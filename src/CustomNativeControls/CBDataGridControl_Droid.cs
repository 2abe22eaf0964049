using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Content;
using Android.Support.V7.Widget;
using ElteNex.Data;
using ElteNex.TransactionControls;
using ElteNex.Droid.CustomNativeControls;

namespace ElteNex.Droid.CustomNativeControls
{

	//this control holds:
	//1. A horizontal scrollview
	//2. Inside that a linear layout
	//3. Inside that a recyclerview, which holds the headings + the data
	public class CBDataGridControl_Droid : LinearLayout
	{
		HorizontalScrollView hsv;
		LinearLayout gridLayout;
		CBDataGridRecyclerView recyclerView;
		LinearLayoutManager linearLayoutManager;
		CBDataGridAdapter listAdapter;
		RelativeLayout headingsLayout;

		public Android.Graphics.Color headingsTextColor;
		public Android.Graphics.Color headingsBackgroundColor;
		public Android.Graphics.Color rowTextColor;
		public Android.Graphics.Color rowBackgroundColorEven;
		public Android.Graphics.Color rowBackgroundColorOdd;
		public Android.Graphics.Color rowSelectedTextColor;
		public Android.Graphics.Color rowSelectedBackgroundColor;
		public Android.Graphics.Typeface headingsFont;
		public Android.Graphics.Typeface rowFont;

		ElteNex.TransactionControls.CBDataGrid parentCBDataGrid;
		public ElteNex.TransactionControls.CBDataGrid ParentCBDataGrid {
			get { return parentCBDataGrid; }
			set { parentCBDataGrid = value; }
		}

		List<RunningDataRecord> recordsList;
		public List<RunningDataRecord> RecordsList {
			get { return recordsList; }
			set { recordsList = value; }
		}

		public Dictionary<CBDataGridImageData, Android.Graphics.Bitmap> IconImageDataMap;

		float pxFactor = 1.0f;
		/// <summary>
		/// Starting width used only by the constructor, before MeasureColumns has run.
		/// InitialiseList and DynamicOptionsChanged replace it with the sum of the measured column
		/// widths.
		/// </summary>
		int totalColumnWidth = 2000;

		public CBDataGridControl_Droid(Context context, CBDataGrid parentGrid) : base(context)
		{
			parentCBDataGrid = parentGrid;
			// The colours and fonts must be set before the headings below are built, because each
			// heading TextView reads them.
			InitialiseUIElementsFromOptions(parentCBDataGrid.Options);

			Android.Views.View.Inflate(context, Resource.Layout.CBDataGridControl_Droid, this);

			//grab the horizontal scroll view, and create a new linear layout that we will add the headings + rows to
			hsv = FindViewById<HorizontalScrollView>(Resource.Id.hscView);

			gridLayout = new LinearLayout(context);
			gridLayout.Orientation = Orientation.Vertical;

			//create headings
			headingsLayout = new RelativeLayout(context);
			// The headings strip is given an explicit width wider than the screen so the
			// HorizontalScrollView has something to scroll. It is resized once the columns are
			// measured.
			headingsLayout.LayoutParameters = new RelativeLayout.LayoutParams(totalColumnWidth, parentCBDataGrid.Options.HeadingHeight.Value);
			headingsLayout.SetBackgroundColor(headingsBackgroundColor);
			headingsLayout.Touch += HeadingsLayout_Touch;

			int leftOffset = 0;
			int i = -1;
			if (parentCBDataGrid.ColumnConfigs != null)
			{
				foreach (CBGridColumn col in parentCBDataGrid.ColumnConfigs)
				{
					i++;
					TextView tv = new TextView(context);
					tv.Text = col.Heading;
					tv.SetTextColor(headingsTextColor);
					tv.Typeface = headingsFont;
					// Headings are added in ColumnConfigs order. The touch handler maps child
					// index i back to ColumnConfigs[i], so that order must be kept.
					tv.Tag = i;

					if (parentCBDataGrid.Options.HeadingFontIsBold)
						tv.SetTypeface(headingsFont, Android.Graphics.TypefaceStyle.Bold);

					tv.Gravity = Android.Views.GravityFlags.CenterVertical;
					tv.TextSize = (float)parentCBDataGrid.Options.HeadingFontSize.Value;
					tv.SetPadding(parentCBDataGrid.Options.HorizPadding.Value, 0, parentCBDataGrid.Options.HorizPadding.Value, 0);
					// These are fixed placeholder sizes (245 wide, 250 apart). InitialiseList and
					// DynamicOptionsChanged replace them with the measured column widths.
					RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(245, parentCBDataGrid.Options.HeadingHeight.Value);
					lp.LeftMargin = leftOffset;
					lp.TopMargin = 0;
					headingsLayout.AddView(tv, lp);
					leftOffset += 250;
				}
			}

			//add the headings 
			gridLayout.AddView(headingsLayout);

			recyclerView = new CBDataGridRecyclerView(context);
			recyclerView.computedWidth = totalColumnWidth;
			linearLayoutManager = new LinearLayoutManager(context);
			recyclerView.SetLayoutManager(linearLayoutManager);

			gridLayout.AddView(recyclerView);
			// The layout is nested: the scroll view holds gridLayout, which holds the headings and
			// then the RecyclerView.
			hsv.AddView(gridLayout);
		}

		/// <summary>
		/// Events are detached first, because DetachEvents reads headingsLayout. After this the
		/// control must not be used again, as its references are cleared.
		/// </summary>
		public void OurDispose()
		{
			DetachEvents();

			parentCBDataGrid = null;
			if (gridLayout != null && recyclerView != null)
			{
				gridLayout.RemoveView(recyclerView);
				recyclerView = null;
				gridLayout.RemoveAllViews();
				gridLayout = null;
			}

			if (hsv != null)
			{
				hsv.RemoveAllViews();
				hsv = null;
			}
		}

		public void DetachEvents()
		{
			// headingsLayout must not be null here. It is only created in the constructor.
			headingsLayout.Touch -= HeadingsLayout_Touch;
		}

		private void HeadingsLayout_Touch(object sender, TouchEventArgs e)
		{
			//swallow touch down events
			if (e.Event.Action == Android.Views.MotionEventActions.Down)
			{
				// Down is claimed here; otherwise the view does not receive the following Up,
				// which is where the column is resolved.
				e.Handled = true;
			}

			//handle tap-ups
			else if (e.Event.Action == Android.Views.MotionEventActions.Up)
			{
				e.Handled = true; //stops us getting an 'up' event passed through, which results in our Clicked event being called twice!

				if (parentCBDataGrid.ColumnConfigs == null)
					return;

				Android.Views.MotionEvent.PointerCoords pc = new Android.Views.MotionEvent.PointerCoords();
				e.Event.GetPointerCoords(0, pc);
				float xPos = pc.X;
				float yPos = pc.Y;

				RelativeLayout rl = sender as RelativeLayout;
				if (rl != null)
				{
					//find which column you clicked and pass it to the datagrid to handle
					int numTotalHeadings = rl.ChildCount;
					for (int i = 0; i < numTotalHeadings; i++)
					{
						Android.Views.View child = rl.GetChildAt(i);
						// The tap X is compared with each heading's laid-out left and right edges;
						// the right edge is the next heading's left, so it belongs to that one.
						if (child.Left <= xPos && child.Right > xPos)
							parentCBDataGrid.ClickedOnColumnHeading(parentCBDataGrid.ColumnConfigs[i]);
					}
				}
			}
		}

		private void InitialiseUIElementsFromOptions(CBGridOptions options)
		{
			headingsTextColor = ConvertXFColorToAndroidColor(options.HeadingTextColourAsColor);
			headingsBackgroundColor = ConvertXFColorToAndroidColor(options.HeadingBackgroundColourAsColor);
			rowTextColor = ConvertXFColorToAndroidColor(options.DataTextColourAsColor);
			rowBackgroundColorEven = ConvertXFColorToAndroidColor(options.DataBackgroundColourEvensAsColor);
			rowBackgroundColorOdd = ConvertXFColorToAndroidColor(options.DataBackgroundColourOddsAsColor);
			rowSelectedTextColor = ConvertXFColorToAndroidColor(options.DataTextColourSelectedAsColor);
			rowSelectedBackgroundColor = ConvertXFColorToAndroidColor(options.DataBackgroundColourSelectedAsColor);

			Android.Content.Res.AssetManager assets = this.Context.ApplicationContext.Assets;
			// The font family name must contain '#'. Only the part before it is used as the asset
			// path. With no '#', IndexOf returns -1 and Substring throws.
			string fontName = options.PlatformSpecificHeadingFontFamilyName.Substring(0, options.PlatformSpecificHeadingFontFamilyName.IndexOf('#'));
			headingsFont = Android.Graphics.Typeface.CreateFromAsset(assets, fontName);

			fontName = options.PlatformSpecificDataFontFamilyName.Substring(0, options.PlatformSpecificDataFontFamilyName.IndexOf('#'));
			rowFont = Android.Graphics.Typeface.CreateFromAsset(assets, fontName);
		}

		//for use when the layout of the cbDataGrid changes - e.g. when new columnconfigs are applied to it
		public void DynamicOptionsChanged()
		{
			//recompute the column widths and amend the LayoutParameters objects appropriately
			this.MeasureColumns();

			// The width is never less than the grid's own width in pixels, so the headings band
			// always spans the visible area.
			headingsLayout.LayoutParameters.Width = Math.Max(totalColumnWidth, (int)((parentCBDataGrid.Width) * pxFactor));
			headingsLayout.LayoutParameters.Height = parentCBDataGrid.Options.HeadingHeight.Value;

			int i = 0;
			int leftOffset = 0;
			if (parentCBDataGrid.ColumnConfigs != null)
			{
				foreach (CBGridColumn col in parentCBDataGrid.ColumnConfigs)
				{
					// This assumes headingsLayout holds one child per column, in ColumnConfigs
					// order, as built in the constructor.
					Android.Views.View headingView = headingsLayout.GetChildAt(i);
					TextView tv = headingView as TextView;
					if (tv != null)
						tv.TextSize = (float)parentCBDataGrid.Options.HeadingFontSize.Value;

					RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(col.Width, parentCBDataGrid.Options.HeadingHeight.Value);
					lp.LeftMargin = leftOffset;
					lp.TopMargin = 0;
					headingView.LayoutParameters = lp;

					leftOffset += col.Width;
					i++;
				}
			}

			recyclerView.computedWidth = Math.Max(totalColumnWidth, (int)((parentCBDataGrid.Width) * pxFactor));
			// Row views get their column widths baked in when they are created. Clearing the pool
			// forces new holders to be created with the new widths. This needs listAdapter, so
			// InitialiseList must have run before this method.
			recyclerView.GetRecycledViewPool().Clear();
			
			listAdapter.NotifyDataSetChanged();
		}

		private Android.Graphics.Color ConvertXFColorToAndroidColor(Xamarin.Forms.Color color)
		{
			// Forms colour channels are 0..1 and are truncated here, not rounded. For example, 0.5
			// becomes 127 and 1.0 becomes 255.
			byte red = (byte)(color.R * 255);
			byte green = (byte)(color.G * 255);
			byte blue = (byte)(color.B * 255);
			byte alpha = (byte)(color.A * 255);

			// The Android Color struct takes its arguments in the order red, green, blue, alpha.
			return new Android.Graphics.Color(red, green, blue, alpha);
		}

		public void InitialiseList(bool afterSorting)
		{
			//lay out our columns like round about any change to columnConfigs or recordsList
			this.MeasureColumns();
			
			//setup the adapter
			listAdapter = new CBDataGridAdapter(this.Context, recordsList, parentCBDataGrid, this, pxFactor);
			listAdapter.RowSelected += ListAdapter_RowSelected;
			listAdapter.RowDoubleTapped += ListAdapter_RowDoubleTapped;
			listAdapter.RowDeSelected += ListAdapter_RowDeSelected;
			listAdapter.RowLongPress += ListAdapter_ItemLongClick;
			
			if (parentCBDataGrid.IconImageDataList != null)
			{
				// The map is rebuilt from scratch on each call. If IconImageDataList is null, the
				// previous map (or null) is left in place.
				IconImageDataMap = new Dictionary<CBDataGridImageData, Android.Graphics.Bitmap>();
				foreach (CBDataGridImageData imageData in parentCBDataGrid.IconImageDataList)
				{
					Android.Graphics.Bitmap bmp = null;

					//get the image data
					if (imageData.Type == CBDataGridImageData.ImageType.Base64)
					{
						//base64 image
						var imageBytes = Android.Util.Base64.Decode(imageData.Base64String, Android.Util.Base64Flags.Default);
						bmp = Android.Graphics.BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
					}
					else
					{
						//image source - embedded image file
						int imgId = (int)(typeof(Resource.Drawable).GetField(imageData.FileName)?.GetValue(null) ?? -1);
						if (imgId != -1)
						{
							bmp = Android.Graphics.BitmapFactory.DecodeResource(this.Context.Resources, imgId);
						}
					}

					if (bmp != null)
					{
						// Images that fail to decode are left out of the map. The adapter then
						// shows a transparent cell for them.
						IconImageDataMap[imageData] = bmp;
					}
				}
			}

			//fix the size of our layout elements so that we can employ horizontal scrolling
			int gridWidth = (int)((parentCBDataGrid.Width) * pxFactor);
			headingsLayout.LayoutParameters.Width = Math.Max(totalColumnWidth, gridWidth);

			int i = 0;
			int totalWidth = 0;
			if (parentCBDataGrid.ColumnConfigs != null)
			{
				foreach (CBGridColumn col in parentCBDataGrid.ColumnConfigs)
				{
					Android.Views.View headingView = headingsLayout.GetChildAt(i);
					int headingWidth = col.Width;
					// The last column is widened to fill the rest of the grid. For example, with a
					// grid 1080 px wide and earlier columns totalling 700, a last column of 200
					// becomes 380.
					if (col == parentCBDataGrid.ColumnConfigs.Last())
					{
						if ((totalWidth + headingWidth) < gridWidth)
						{
							headingWidth = gridWidth - totalWidth;
						}
					}

					RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(headingWidth, parentCBDataGrid.Options.HeadingHeight.Value);
					lp.LeftMargin = totalWidth;
					lp.TopMargin = 0;
					headingView.LayoutParameters = lp;

					totalWidth += headingWidth;
					i++;
				}
			}

			recyclerView.computedWidth = Math.Max(totalColumnWidth, gridWidth);
			// The adapter is attached only after the widths are fixed, because OnCreateViewHolder
			// reads col.Width.
			recyclerView.SetAdapter(listAdapter);
		}

		private void ListAdapter_RowDoubleTapped(object sender, int e)
		{
			// The int is an adapter position. The adapter was given this same recordsList, so it
			// indexes it directly.
			parentCBDataGrid.RecordDoubleTapped(recordsList[e]);
		}

		private void ListAdapter_RowSelected(object sender, int e)
		{
			parentCBDataGrid.RecordSelected(recordsList[e]);
		}

		private void ListAdapter_RowDeSelected(object sender, int e)
		{
			parentCBDataGrid.RecordDeSelected(recordsList[e]);
		}

		void ListAdapter_ItemLongClick(object sender, int e)
		{
			parentCBDataGrid.LongPressOnRecord(recordsList[e]);
		}

		private void MeasureColumns()
		{
			//columnPadding handles extra spaces to the left and the right of the text to make it look nicer, and prevent it sticking to the edges
			//it is a dp but will be scaled correctly in case were on a retina screen
			int columnPadding = 15;
			CBGridOptions options = parentCBDataGrid.Options;
			int actualSize = this.Context.Resources.GetDimensionPixelSize(Resource.Dimension.StandardRetinaDisplayDimensions);
			// The dimension is read as a pixel size per 100 units, so 200 px gives a factor of
			// 2.0. A factor of 0 is forced to 1 so that measured widths never collapse to zero.
			pxFactor = (float)actualSize / 100;
			if (pxFactor == 0)
			{
				pxFactor = 1;
			}

			Android.Content.Res.AssetManager assets = this.Context.ApplicationContext.Assets;

			//create temporary TextViews and related Paint objects. We will use these to measure text widths
			TextView headingTV = new TextView(this.Context);
			headingTV.Typeface = headingsFont;
			if (parentCBDataGrid.Options.HeadingFontIsBold)
				headingTV.SetTypeface(headingsFont, Android.Graphics.TypefaceStyle.Bold);
			// The size is set in raw pixels here, while the real headings use the default sp unit.
			// The measurement is then scaled by pxFactor instead.
			headingTV.SetTextSize(Android.Util.ComplexUnitType.Px, (float)options.HeadingFontSize.Value);
			Android.Graphics.Paint headingPaint = headingTV.Paint;

			TextView dataTV = new TextView(this.Context);
			dataTV.Typeface = rowFont;
			if (parentCBDataGrid.Options.DataFontIsBold)
				dataTV.SetTypeface(rowFont, Android.Graphics.TypefaceStyle.Bold);
			dataTV.SetTextSize(Android.Util.ComplexUnitType.Px, (float)options.DataFontSize.Value);
			Android.Graphics.Paint rowPaint = dataTV.Paint;

			totalColumnWidth = 0;
			if (parentCBDataGrid.ColumnConfigs != null)
			{
				foreach (CBGridColumn col in parentCBDataGrid.ColumnConfigs)
				{
					//1. measure the heading widths
					if (col.Heading != null && col.Heading != "")
						col.HeadingWidth = (int)Math.Ceiling(headingPaint.MeasureText(col.Heading) * pxFactor) + columnPadding;
					else
						col.HeadingWidth = 35; //the minimum width we want for col.s with no text

					//2. get the max widths of the things we want to display
					double result = -10.0;
					if (col.Type != CBGridColumn.CBGridColumnType.MappedImage)
					{
						if (RecordsList != null)
						{
							foreach (RunningDataRecord record in RecordsList)
							{
								string dataValue = "";
                                string fieldName = col.FieldName;
								if (record.Values.ContainsKey(fieldName))
								{
									dataValue = (string)record.Values[fieldName];
								}
								else
								{
									// Missing fields are measured as "[fieldName]", which is the
									// same text the adapter displays for them.
									dataValue = $"[{fieldName}]";
								}
								double width = rowPaint.MeasureText(dataValue) * pxFactor;
								if (width > result)
								{
									result = width;
								}
							}
						}

					}
					col.MaxDataWidth = (int)Math.Ceiling(result) + columnPadding;

					//3. now decide the width of the column: use the requested width if it was specified; else use the biggest of the widths we have just calculated
					if (col.Type == CBGridColumn.CBGridColumnType.MappedImage)
					{
						//image columns have fixed widths
						int colImageWidth = 20;
						col.TextWidth = Math.Max(col.HeadingWidth, colImageWidth);
						col.Width = col.TextWidth + (parentCBDataGrid.Options.HorizPadding.Value * 2);
					}
					else if (col.RequestedWidth > 0)
					{
						// A requested width can widen a column but never make it narrower than its
						// heading.
						col.TextWidth = Math.Max(col.HeadingWidth, col.RequestedWidth);
						col.Width = col.TextWidth + (parentCBDataGrid.Options.HorizPadding.Value * 2);
					}
					else if (col.HeadingWidth > 0 || col.MaxDataWidth > 0)
					{
						col.TextWidth = Math.Max(col.HeadingWidth, col.MaxDataWidth);
						col.Width = col.TextWidth + (parentCBDataGrid.Options.HorizPadding.Value * 2);
					}
					
					totalColumnWidth += col.Width;
				}
			}
		}
	}

	public class CBDataGridRecord
	{
		public bool IsSelected { get; set; } = false;
		public List<string> ColumnValues { get; set; }
	}

}
