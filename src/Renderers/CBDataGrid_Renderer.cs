/*
 * Renders a CBDataGrid as a CBDataGridControl_Droid. The native control is built once, when an
 * element arrives and no control exists yet, and afterwards it follows the element's property
 * changes.
 */
using Android.Content;
using ElteNex.Droid.CustomNativeControls;
using ElteNex.Droid.Renderers;
using ElteNex.TransactionControls;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CBDataGrid), typeof(CBDataGrid_Renderer))]
namespace ElteNex.Droid.Renderers
{
	/// <summary>
	/// Renderer that hosts CBDataGridControl_Droid and keeps it in step with the element's records,
	/// columns, options and disposal.
	/// </summary>
	public class CBDataGrid_Renderer : ViewRenderer<CBDataGrid, CBDataGridControl_Droid>
	{

		public CBDataGrid_Renderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<CBDataGrid> e)
		{
			base.OnElementChanged(e);

			if (this.Control == null && this.Element != null)
			{
				CBDataGridControl_Droid customNativeControl = new CBDataGridControl_Droid(this.Context, this.Element);
				// Records are handed over before InitialiseList, which gets false here and true on
				// the rebuild below.
				customNativeControl.RecordsList = this.Element.Records;
				customNativeControl.InitialiseList(false);

				SetNativeControl(customNativeControl);
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			// Sorting sets new records, so the list is rebuilt over them.
			if (e.PropertyName == nameof(CBDataGrid.Records))
			{
				// The control must already exist at this point. The new records replace the old
				// list and the list is initialised again.
				this.Control.RecordsList = this.Element.Records;
				this.Control.InitialiseList(true);
			}
			else if (e.PropertyName == nameof(CBDataGrid.ColumnConfigs) || e.PropertyName == nameof(CBDataGrid.Options))
			{
				// Column and option changes go through DynamicOptionsChanged without replacing the
				// records.
				this.Control.DynamicOptionsChanged();
			}
			else if (e.PropertyName == nameof(CBDataGrid.IsDisposed))
			{
				this.Control.OurDispose();
			}
		}
	}
}
