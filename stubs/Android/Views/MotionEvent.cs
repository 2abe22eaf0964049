// Stand-in for Android's android.view.MotionEvent (Android platform, not available here).
namespace Android.Views
{
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Outside = 4 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        float x, y;

        MotionEvent() { }

        public MotionEventActions Action { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };

        internal MotionEvent Offset(float dx, float dy) => Obtain(DownTime, EventTime, Action, x + dx, y + dy, 0);

        public float GetX() => x;

        public float GetY() => y;

        /// <summary>
        /// Only one pointer exists here, so pointerIndex is ignored; Android fills in the
        /// coordinates of the pointer at that index.
        /// </summary>
        public void GetPointerCoords(int pointerIndex, PointerCoords outPointerCoords)
        {
            outPointerCoords.X = x;
            outPointerCoords.Y = y;
        }

        public class PointerCoords : Java.Lang.Object
        {
            public float X { get; set; }
            public float Y { get; set; }
        }
    }
}
