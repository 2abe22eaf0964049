/*
 * Android renderer that watches taps on a SessionOverlayMenu and passes most of them to the menu's
 * ClickedOnBackground. OnElementChanged builds a gesture detector with a nested listener and
 * subscribes HandleTouch to feed it each touch. The listener converts native pixel positions into
 * Forms units, then skips taps that fall within a small area at the bottom-left corner.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using ElteNex.TransactionControls;
using ElteNex.Droid.Renderers;
using ElteNex.Views.FrontEnd;
using System.Drawing;

[assembly: Xamarin.Forms.ExportRenderer(typeof(SessionOverlayMenu), typeof(SessionOverlayMenu_Renderer))]

namespace ElteNex.Droid.Renderers
{
	public class SessionOverlayMenu_Renderer : ViewRenderer
	{
		GestureDetector gestureDetector;

		CBGestureListener gestureListener;

		public SessionOverlayMenu_Renderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> args)
		{
			base.OnElementChanged(args);

			if (this.Element != null)
			{
				this.gestureListener = new CBGestureListener(this, (SessionOverlayMenu)this.Element);
				this.gestureDetector = new GestureDetector(this.gestureListener);

				this.Touch += HandleTouch;
			}

		}

		void HandleTouch(object sender, TouchEventArgs e)
		{
			this.gestureDetector.OnTouchEvent(e.Event);
		}

		private class CBGestureListener : GestureDetector.SimpleOnGestureListener
		{
			Android.Views.View parentView;
			SessionOverlayMenu parentMenu;
			bool isPressed = false;

			public CBGestureListener(Android.Views.View parentView, SessionOverlayMenu parent)
			{
				this.parentView = parentView;
				this.parentMenu = parent;
			}

			public override bool OnDown(MotionEvent e)
			{
				var point = this.ConvertCoords(e.GetX(), e.GetY());


				return base.OnDown(e);
			}

			public override bool OnSingleTapConfirmed(MotionEvent e)
			{
				var point = this.ConvertCoords(e.GetX(), e.GetY());

				var nativeX = point.X;
				var nativeY = point.Y;

				var radius = this.parentMenu.CornerRadius;
				var formsBoundsHeight = this.parentMenu.Height;
				// Distance from the tap up to the menu's bottom edge, in Forms units.
				var nativeBoundsHeight = formsBoundsHeight - nativeY;

				var nativeXOffset = nativeX + 15;
				var nativeYOffset = nativeBoundsHeight + 15;

				// The test adds the distance from the left edge and the distance from the bottom
				// edge, each plus 15, and compares the sum with CornerRadius. For example, with
				// height 300 and radius 100, a tap at (10, 290) gives 25 + 25 = 50 and is ignored,
				// while (100, 100) gives 115 + 215 = 330 and is reported.
				var length = nativeXOffset + nativeYOffset;
				var isInBounds = length > radius;

				if (isInBounds)
				{
					// Coordinates are truncated to whole Forms units when passed on.
					this.parentMenu.ClickedOnBackground((int)nativeX, (int)nativeY);
				}

				return base.OnSingleTapConfirmed(e);
			}


			//On some devices (Android 5.x for instance the relation between a view and it's native counter part
			//is 1.15,1.15 instead of 1 so we need to calculate the offset as well
			//maybe has something to do with screen resolutions soft buttons
			private PointF ConvertCoords(float x, float y)
			{
				var mViewHeight = this.parentMenu.Width;
				var CanvasHeight = this.parentView.Width;
				// Forms size over native size; for example, Forms width 360 over native width 1080
				// gives one third, so a touch at native x 540 becomes 180.
				float scaleFactorX = (float)(this.parentMenu.Width / this.parentView.Width);
				float scaleFactorY = (float)(this.parentMenu.Height / this.parentView.Height);

				var _x = x * scaleFactorX;
				var _y = y * scaleFactorY;

				return new PointF(_x, _y);
			}
		}
	}
}
