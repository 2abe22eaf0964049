using Android.Support.V7.Widget;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using ElteNex.Data;

namespace ElteNex.Droid.CustomNativeControls
{
	public class CBDataGridAdapter : RecyclerView.Adapter
	{
		Android.Content.Context context;
		CBDataGridControl_Droid renderer;
		ElteNex.TransactionControls.CBDataGrid parentCBDataGrid;
		public event System.EventHandler<int> RowSelected;
		public event System.EventHandler<int> RowDoubleTapped;
		public event System.EventHandler<int> RowDeSelected;
		public event System.EventHandler<int> RowLongPress;

		private List<RunningDataRecord> recordsList;
		private List<CBGridColumn> columnConfigs;

		public override int ItemCount
		{
			get
			{
				if (recordsList != null)
				{
					if (recordsList != null)
						return recordsList.Count;
					else
						return 0;
				}
				else
					return 0;
			}
		}

		//how many pixels long is 1dp in this device?
		float pxFactor = 1.0f;

		/// <summary>
		/// This is the index of the most recently selected row, or -1 when there is none. In
		/// multi-select mode it tracks only the last tap.
		/// </summary>
		public int SelectedRowIdx { get; set; } = -1;

		/// <summary>
		/// Two taps on the same row closer together than this many milliseconds count as a double
		/// tap.
		/// </summary>
		int doubleClickDeltaAllowedInMs = 350;
		long lastTimeSelectedItemInMs = -1;

		//this is the constructor you will actually use
		public CBDataGridAdapter(Android.Content.Context context, List<RunningDataRecord> records, ElteNex.TransactionControls.CBDataGrid parentGrid, CBDataGridControl_Droid renderer, float scaleFactor)
		{
			this.context = context;
			this.recordsList = records;
			this.renderer = renderer;
			this.parentCBDataGrid = parentGrid;
			this.columnConfigs = parentGrid.ColumnConfigs;
			this.pxFactor = scaleFactor;

			InitialiseSelectedIdx();
		}

		public CBDataGridAdapter(List<RunningDataRecord> records, ElteNex.TransactionControls.CBDataGrid parentGrid, CBDataGridControl_Droid renderer)
	{
			this.recordsList = records;
			this.renderer = renderer;
			this.parentCBDataGrid = parentGrid;
			this.columnConfigs = parentGrid.ColumnConfigs;

			InitialiseSelectedIdx();
		}

		private void InitialiseSelectedIdx()
		{
			int counter = 0;
			if (this.recordsList != null)
			{
				foreach (RunningDataRecord record in this.recordsList)
				{
					if (record.IsSelected)
					{
						// If several records arrive already selected, the last one in the list
						// becomes SelectedRowIdx.
						this.SelectedRowIdx = counter;
					}
					counter++;
				}
			}
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			if (parentCBDataGrid == null || parentCBDataGrid.Options == null || parentCBDataGrid.IsDisposed)
			{
				// Once the grid is disposed, binding is skipped and recycled rows keep their
				// previous contents.
				return;
			}

			CBDataGridViewHolder viewHolder = holder as CBDataGridViewHolder;

			if (recordsList != null && recordsList[position].IsSelected)
				viewHolder.RowView.SetBackgroundColor(renderer.rowSelectedBackgroundColor);
			else
				viewHolder.RowView.SetBackgroundColor((position % 2 == 1 ? renderer.rowBackgroundColorOdd : renderer.rowBackgroundColorEven));

			int i = 0;
			if (columnConfigs != null)
			{
				int gridWidth = (int)((parentCBDataGrid.Width) * pxFactor);
				RunningDataRecord record = recordsList != null ? recordsList[position] : null;
				int totalWidth = 0;
				foreach (CBGridColumn col in columnConfigs)
				{
					// This guard is needed because holders built before the columns changed may
					// have fewer cells than ColumnConfigs. totalWidth still advances for skipped
					// columns.
					if (i < viewHolder.ColumnViews.Count)
					{
						if (col.Type == CBGridColumn.CBGridColumnType.MappedImage)
						{
							string fieldName = (!string.IsNullOrEmpty(col.Name)) ? col.Name : col.FieldName;
							TransactionControls.CBDataGridImageData image = record.GetIconValue(fieldName);
							ImageView iv = viewHolder.ColumnViews[i] as ImageView;
							if (image != null && renderer.IconImageDataMap.ContainsKey(image) && renderer.IconImageDataMap[image] != null)
								iv.SetImageBitmap(renderer.IconImageDataMap[image]);
							else
								iv.SetImageResource(Android.Resource.Color.Transparent);
						}
						else
						{
							TextView tv = viewHolder.ColumnViews[i] as TextView;
							//note on changing the textsize:
							//the cbdatagrid respects the FontSize option that is supplied (if set) - i.e. it will always use it
							//we need the code here to set the textsize whenever the records change because on startup we call the db (on a background thread) and by the time that gets set here the fontsize may have been modified
							//we are going through the adapter to do this rather than altering the settings of the textviews whenever we make changes because that is the pattern that it uses
							if (tv.TextSize != parentCBDataGrid.Options.DataFontSize.Value)
							{
								tv.TextSize = (float)parentCBDataGrid.Options.DataFontSize.Value;
								RelativeLayout.LayoutParams lp = (tv.LayoutParameters as RelativeLayout.LayoutParams);
								//last column width might need to be expanded if it doesn't fill the grid width
								int colWidth = col.Width;
								// This uses the same last-column stretch as the headings, so the
								// row cells line up under them.
								if (col == this.columnConfigs.Last())
								{
									if ((totalWidth + colWidth) < gridWidth)
									{
										colWidth = gridWidth - totalWidth;
									}
								}
								lp.Width = colWidth;
								lp.Height = parentCBDataGrid.Options.DataHeight.Value;
								lp.LeftMargin = totalWidth;
							}

							if (recordsList != null && recordsList[position].Values.ContainsKey(col.FieldName))
								tv.Text = (string)record.Values[col.FieldName];
							else
								tv.Text = "[" + col.FieldName + "]";

							if (recordsList != null && recordsList[position].IsSelected)
								tv.SetTextColor(renderer.rowSelectedTextColor);
							else
								tv.SetTextColor(renderer.rowTextColor);
						}
					}
					i++;
					// This adds the unstretched width. Only the last column is stretched, so the
					// offsets of earlier columns are not affected.
					totalWidth += col.Width;
				}
			}
		}

		//1. this method is called the very first time the list wants to draw something (the visible set of rows only)
		//2. when subsequently, Columns etc. change, it gets called for only those rows that are visible - not for the whole list
		//3. It gets called on EVERY change of orientation!

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			if (parentCBDataGrid == null || parentCBDataGrid.Options == null || parentCBDataGrid.IsDisposed)
			{
				// RecyclerView needs a holder: an empty row.
				return new CBDataGridViewHolder(new RelativeLayout(context), new List<Android.Views.View>(), OnClick, OnLongPress);
			}

			RelativeLayout layout = new RelativeLayout(context);
			List<Android.Views.View> newColumnViews = new List<Android.Views.View>();

			// RelativeLayout has no flow of its own, so each cell is placed by an explicit left
			// margin.
			int leftOffset = 0; //because we are adding the various TextViews into a RelativeLayout, we need to keep track of the leftOffset required

			if (columnConfigs != null)
			{
				foreach (CBGridColumn col in columnConfigs)
				{
					if (col.Type == CBGridColumn.CBGridColumnType.MappedImage)
					{
						ImageView iv = new ImageView(context);
						iv.SetScaleType(ImageView.ScaleType.Center);
						newColumnViews.Add(iv);

						RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(col.Width, parentCBDataGrid.Options.DataHeight.Value);
						lp.LeftMargin = leftOffset;
						layout.AddView(iv, lp);
					}
					else
					{
						TextView tv = new TextView(context);
						tv.Typeface = renderer.rowFont;
						if (parentCBDataGrid.Options.DataFontIsBold)
							tv.SetTypeface(renderer.rowFont, Android.Graphics.TypefaceStyle.Bold);
						tv.TextSize = (float)parentCBDataGrid.Options.DataFontSize.Value;
						tv.SetPadding(parentCBDataGrid.Options.HorizPadding.Value, 0, parentCBDataGrid.Options.HorizPadding.Value, 0);
						RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(col.Width, parentCBDataGrid.Options.DataHeight.Value);
						lp.LeftMargin = leftOffset;
						if (col.Alignment == CBGridColumn.CBGridColumnAlignment.Right)
						{
							tv.Gravity = Android.Views.GravityFlags.Right | Android.Views.GravityFlags.CenterVertical;
						}
						else
						{
							tv.Gravity = Android.Views.GravityFlags.CenterVertical;
						}
						newColumnViews.Add(tv);
						layout.AddView(tv, lp);
					}
					
					leftOffset += col.Width;
				}
			}

			// The holder keeps the cells in the same order as columnConfigs, which
			// OnBindViewHolder relies on.
			CBDataGridViewHolder view = new CBDataGridViewHolder(layout, newColumnViews, OnClick, OnLongPress);
			return view;
		}

		void OnClick(int obj)
		{
			if (recordsList == null) return;

			// In multi-select mode a tap toggles only the tapped row. Other selected rows are left
			// alone, and there is no double-tap detection.
			if (parentCBDataGrid.GridReference.IsMultiSelect)
			{
				recordsList[obj].IsSelected = !recordsList[obj].IsSelected;
				if (recordsList[obj].IsSelected)
				{
					this.SelectedRowIdx = obj;
					RowSelected?.Invoke(this, this.SelectedRowIdx);
				}
				else
				{
					// SelectedRowIdx is reset to -1 even if other rows are still selected.
					this.SelectedRowIdx = -1;
					RowDeSelected?.Invoke(this, obj);
				}
				NotifyItemChanged(obj);
			}
		
			//single select
			else
			{
				//are we tapping on the same row again
				//(technically, we are seeing whether the gap between taps is less than a certain #ms. If you've selected an item and now tap again within that time, it must be a double tap)
				long timeInMs = Android.OS.SystemClock.UptimeMillis();
				// Only a second tap on the already selected row within the window counts as a
				// double tap. Updating the time means a third quick tap counts as another double
				// tap.
				if (obj == SelectedRowIdx && timeInMs - lastTimeSelectedItemInMs < doubleClickDeltaAllowedInMs)
				{
					this.RowDoubleTapped?.Invoke(this, obj);
					this.lastTimeSelectedItemInMs = timeInMs;
					return;
				}

				//otherwise it must just be a normal tap - it could be on the other row, or the same row
				//1. if selecting new row, deselect the old row
				if (SelectedRowIdx != obj && SelectedRowIdx != -1)
				{
					recordsList[SelectedRowIdx].IsSelected = false;
					NotifyItemChanged(SelectedRowIdx);
					RowDeSelected?.Invoke(this, SelectedRowIdx);
				}

				//2. select the new row
				if (SelectedRowIdx != obj)
				{
					SelectedRowIdx = obj;
					recordsList[obj].IsSelected = true;
					NotifyItemChanged(obj);
					RowSelected?.Invoke(this, SelectedRowIdx);
				}
				
				//3. remember the time of the click so that we can check for double clicks
				this.lastTimeSelectedItemInMs = timeInMs;
			}
		}

		void OnLongPress(int obj)
		{
			if (recordsList == null) return;
			
			if (parentCBDataGrid.GridReference.IsMultiSelect)
			{
				//we only do stuff if the row is not selected at the moment
				if (!recordsList[obj].IsSelected)
				{
					SelectedRowIdx = obj;
					recordsList[obj].IsSelected = true;
					NotifyItemChanged(obj);
					RowSelected?.Invoke(this, SelectedRowIdx);
				}
			}

			//single select
			else
			{
				//now deal with selection
				//1. if selecting new row, deselect the old row
				if (SelectedRowIdx != obj)
				{
					if (SelectedRowIdx != -1)
					{
						recordsList[SelectedRowIdx].IsSelected = false;
						NotifyItemChanged(SelectedRowIdx);
						RowDeSelected?.Invoke(this, SelectedRowIdx);
					}
					SelectedRowIdx = obj;
					recordsList[obj].IsSelected = true;
					NotifyItemChanged(obj);
					RowSelected?.Invoke(this, SelectedRowIdx);
				}
			}
			// RowLongPress is raised on every long press, after any selection events, and in both
			// modes.
			this.RowLongPress?.Invoke(this, obj);
		}
	}

	public class CBDataGridViewHolder : RecyclerView.ViewHolder
	{
		public Android.Views.View RowView { get; set; }
		public List<Android.Views.View> ColumnViews { get; set; }

		public CBDataGridViewHolder(Android.Views.View itemView, List<Android.Views.View> columnViews, System.Action<int> listener, System.Action<int> longPressListener) : base(itemView)
		{
			this.RowView = itemView;
			this.ColumnViews = columnViews;
			// AdapterPosition is read when the tap happens, so the index reflects the row's
			// current place in the list rather than where it was when it was bound. While the list
			// is being updated a row has no position, and the tap is ignored.
			itemView.Click += (sender, e) => { if (this.AdapterPosition != RecyclerView.NoPosition) listener(this.AdapterPosition); };
			itemView.LongClick += (sender, e) => { if (this.AdapterPosition != RecyclerView.NoPosition) longPressListener(this.AdapterPosition); };
		}
	}
}
