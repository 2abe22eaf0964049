/*
 * Android renderer that turns horizontal flings on a CBBrowseDataPanel into calls to its
 * SwipedRight or SwipedLeft. Each time an element is attached, OnElementChanged builds a new
 * gesture listener and detector and subscribes HandleTouch, which passes every raw touch to the
 * detector. The nested listener then decides in OnFling whether a motion counts as a swipe.
 */
using Android.Content;
using Android.Views;
using ElteNex.Droid.Renderers;
using ElteNex.TransactionControls;
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CBBrowseDataPanel), typeof(CBBrowseDataPanel_Renderer))]
namespace ElteNex.Droid.Renderers
{
	public class CBBrowseDataPanel_Renderer : ViewRenderer<CBBrowseDataPanel, Android.Views.View>
	{

		GestureDetector gestureDetector;
		CBGestureListener gestureListener;

		public CBBrowseDataPanel_Renderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<CBBrowseDataPanel> e)
		{
			base.OnElementChanged(e);

			// Unhook from a replaced element first, so touches are not fed to the detector twice.
			if (e.OldElement != null)
			{
				this.Touch -= HandleTouch;
			}

			if (this.Element != null)
			{
				this.VerticalScrollBarEnabled = false;
				this.HorizontalScrollBarEnabled = false;

				var formsElement = this.Element;

				this.gestureListener = new CBGestureListener(this, formsElement);
				this.gestureDetector = new GestureDetector(this.gestureListener);

				this.Touch += HandleTouch;
			}
		}

		void HandleTouch(object sender, TouchEventArgs e)
		{
			// Needs OnElementChanged to have run with a non-null element, since only there is
			// gestureDetector created.
			this.gestureDetector.OnTouchEvent(e.Event);
		}
		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

		}

		private class CBGestureListener : GestureDetector.SimpleOnGestureListener
		{
			CBBrowseDataPanel_Renderer parentRenderer;
			CBBrowseDataPanel parentBrowseDataPanel;
			/// <summary>
			/// Both limits are in raw Android units: pixels of travel and pixels per second of
			/// fling speed.
			/// </summary>
			private const int SWIPE_THRESHOLD = 100;
			private const int SWIPE_VELOCITY_THRESHOLD = 100;

			public CBGestureListener(CBBrowseDataPanel_Renderer parentRenderer, CBBrowseDataPanel parentPanel)
			{
				this.parentRenderer = parentRenderer;
				this.parentBrowseDataPanel = parentPanel;
			}
			public override bool OnSingleTapConfirmed(MotionEvent e)
			{
				return base.OnSingleTapConfirmed(e);
			}
			public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
			{
				bool result = false;
				try
				{
					float diffY = e2.GetY() - e1.GetY();
					float diffX = e2.GetX() - e1.GetX();
					// Only mostly horizontal flings count; for example a drag of 150 right and 200
					// down is ignored.
					if (Math.Abs(diffX) > Math.Abs(diffY))
					{
						// Example: a 150-pixel drag at 800 pixels per second passes both limits,
						// while a 90-pixel drag fails however fast it is.
						if (Math.Abs(diffX) > SWIPE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
						{
							if (diffX > 0)
							{
								//right
								this.parentBrowseDataPanel.SwipedRight();
							}
							else
							{
								//left
								this.parentBrowseDataPanel.SwipedLeft();
							}
							// True reports the fling as handled; non-swipes and exceptions leave
							// the result false.
							result = true;
						}
					}
				}
				catch (Exception exception)
				{

				}

				return result;
			}

		}
	}
}
