/*
 * Android renderer that passes taps on a SettingsOverlayMenu to the menu's ClickedOnBackground,
 * skipping those in a small area at the bottom-left corner. OnElementChanged creates the gesture
 * detector and nested listener and subscribes HandleTouch to feed it touches. Before testing a
 * tap, the listener scales native pixel coordinates to the menu's Forms size.
 */
using Android.Content;
using Android.Views;
using System.Drawing;
using Xamarin.Forms.Platform.Android;
using ElteNex.Droid.Renderers;
using ElteNex.Views.FrontEnd;

[assembly: Xamarin.Forms.ExportRenderer(typeof(SettingsOverlayMenu), typeof(SettingsOverlayMenu_Renderer))]

namespace ElteNex.Droid.Renderers
{
	public class SettingsOverlayMenu_Renderer : ViewRenderer
	{
		GestureDetector gestureDetector;

		CBGestureListener gestureListener;

		public SettingsOverlayMenu_Renderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> args)
		{
			base.OnElementChanged(args);

			if (this.Element != null)
			{
				this.gestureListener = new CBGestureListener(this, (SettingsOverlayMenu)this.Element);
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
			SettingsOverlayMenu parentMenu;
			bool isPressed = false;

			public CBGestureListener(Android.Views.View parentView, SettingsOverlayMenu parent)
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
				// Distance from the tap to the bottom edge, measured upward in Forms units.
				var nativeBoundsHeight = formsBoundsHeight - nativeY;

				// A tap is reported when (x + 15) + (distance to bottom + 15) exceeds
				// CornerRadius. For example, with height 200 and radius 60, a tap at (5, 190)
				// gives 20 + 25 = 45 and is skipped, while (50, 50) gives 65 + 165 = 230 and is
				// reported.
				var nativeXOffset = nativeX + 15;
				var nativeYOffset = nativeBoundsHeight + 15;

				var length = nativeXOffset + nativeYOffset;
				var isInBounds = length > radius;

				if (isInBounds)
				{
					// The converted coordinates are cast to int, dropping any fraction.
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
				// Each axis is scaled separately; for example, a Forms height of 640 over a native
				// height of 1280 halves every y value.
				float scaleFactorX = (float)(this.parentMenu.Width / this.parentView.Width);
				float scaleFactorY = (float)(this.parentMenu.Height / this.parentView.Height);

				var _x = x * scaleFactorX;
				var _y = y * scaleFactorY;

				return new PointF(_x, _y);
			}
		}
	}
}
