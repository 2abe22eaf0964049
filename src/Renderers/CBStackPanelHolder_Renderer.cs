/*
 * Android renderer that turns horizontal flings on a CBStackPanelHolder into calls to its
 * SwipedRight or SwipedLeft. For each attached element, OnElementChanged creates a gesture
 * listener and detector and subscribes HandleTouch, which forwards every touch to the detector;
 * OnFling in the nested listener applies the swipe limits.
 */
using Android.Content;
using Android.Views;
using ElteNex;
using ElteNex.Droid.Renderers;
using ElteNex.TransactionControls;
using ElteNex.Views.FrontEnd;
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CBStackPanelHolder), typeof(CBStackPanelHolder_Renderer))]
namespace ElteNex.Droid.Renderers
{
	public class CBStackPanelHolder_Renderer : ViewRenderer<CBStackPanelHolder, Android.Views.View>
	{

		GestureDetector gestureDetector;
		CBGestureListener gestureListener;

		public CBStackPanelHolder_Renderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<CBStackPanelHolder> e)
		{
			base.OnElementChanged(e);

			// Unhook from a replaced element first, so touches are not fed to the detector twice.
			if (e.OldElement != null)
			{
				this.Touch -= HandleTouch;
			}

			if (this.Element != null)
			{
				var formsElement = this.Element;

				this.gestureListener = new CBGestureListener(this, formsElement);
				this.gestureDetector = new GestureDetector(this.gestureListener);

				this.Touch += HandleTouch;
			}
		}

		void HandleTouch(object sender, TouchEventArgs e)
		{
			// The detector exists only after OnElementChanged has seen a non-null element.
			this.gestureDetector.OnTouchEvent(e.Event);
		}
		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

		}

		private class CBGestureListener : GestureDetector.SimpleOnGestureListener
		{
			CBStackPanelHolder_Renderer parentView;
			CBStackPanelHolder parentStackPanelHolder;
			/// <summary>
			/// Limits in raw pixels of travel and pixels per second of fling speed.
			/// </summary>
			private const int SWIPE_THRESHOLD = 100;
			private const int SWIPE_VELOCITY_THRESHOLD = 100;

			public CBGestureListener(CBStackPanelHolder_Renderer parentView, CBStackPanelHolder parent)
			{
				this.parentView = parentView;
				this.parentStackPanelHolder = parent;
			}
			public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
			{
				bool result = false;
				try
				{
					float diffY = e2.GetY() - e1.GetY();
					float diffX = e2.GetX() - e1.GetX();
					// The horizontal travel must exceed the vertical; a fling of 120 left and 130
					// up is ignored.
					if (Math.Abs(diffX) > Math.Abs(diffY))
					{
						// For example, 120 pixels left at 500 pixels per second passes both limits
						// and calls SwipedLeft.
						if (Math.Abs(diffX) > SWIPE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
						{
							if (diffX > 0)
							{
								//right
								this.parentStackPanelHolder.SwipedRight();
							}
							else
							{
								//left
								this.parentStackPanelHolder.SwipedLeft();
							}
							// Only a recognised swipe marks the fling as handled; an exception
							// leaves the result false.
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
