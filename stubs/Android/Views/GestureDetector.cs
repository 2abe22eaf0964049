// Stand-in for Android's android.view.GestureDetector (Android platform, not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Views
{
    // Gestures from the events' own times and positions; timeouts run on the device's virtual clock.
    public class GestureDetector : Java.Lang.Object
    {
        /// <summary>
        /// Fixed values in this stub; Android takes touch slop, timeouts and fling limits from
        /// ViewConfiguration, with distances scaled by screen density.
        /// </summary>
        const int TouchSlop = 8, LongPressTimeout = 500, DoubleTapTimeout = 300, MinFlingVelocity = 50, MaxFlingVelocity = 8000;

        readonly SimpleOnGestureListener listener;
        readonly List<MotionEvent> moves = new List<MotionEvent>();
        MotionEvent currentDown;
        float lastX, lastY;
        bool stillDown, inLongPress, inTapRegion;
        int downSeq, tapSeq;

        public GestureDetector(SimpleOnGestureListener listener) { this.listener = listener; }

        public bool OnTouchEvent(MotionEvent e)
        {
            float x = e.GetX(), y = e.GetY();
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    tapSeq++;
                    currentDown = e;
                    lastX = x; lastY = y;
                    stillDown = inTapRegion = true;
                    inLongPress = false;
                    moves.Clear();
                    moves.Add(e);
                    int seq = ++downSeq;
                    StandInDevice.PostDelayed(() =>
                    {
                        if (seq != downSeq || !stillDown || !inTapRegion) return;
                        inLongPress = true;
                        listener.OnLongPress(currentDown);
                    }, LongPressTimeout);
                    return listener.OnDown(e);
                case MotionEventActions.Move:
                    if (currentDown == null || inLongPress) return false;
                    moves.Add(e);
                    float scrollX = lastX - x, scrollY = lastY - y;
                    if (inTapRegion)
                    {
                        float dx = x - currentDown.GetX(), dy = y - currentDown.GetY();
                        if (dx * dx + dy * dy <= TouchSlop * TouchSlop) return false;
                        inTapRegion = false;
                    }
                    else if (Math.Abs(scrollX) < 1 && Math.Abs(scrollY) < 1) return false;
                    lastX = x; lastY = y;
                    return listener.OnScroll(currentDown, e, scrollX, scrollY);
                case MotionEventActions.Up:
                    if (currentDown == null) return false;
                    stillDown = false;
                    downSeq++;
                    moves.Add(e);
                    if (inLongPress) return false;
                    if (inTapRegion)
                    {
                        int tap = tapSeq;
                        var down = currentDown;
                        StandInDevice.PostDelayed(() => { if (tap == tapSeq) listener.OnSingleTapConfirmed(down); }, DoubleTapTimeout);
                        return false;
                    }
                    float vx = Velocity(m => m.GetX()), vy = Velocity(m => m.GetY());
                    if (Math.Abs(vx) > MinFlingVelocity || Math.Abs(vy) > MinFlingVelocity)
                        return listener.OnFling(currentDown, e, vx, vy);
                    return false;
                default:
                    stillDown = false;
                    downSeq++;
                    tapSeq++;
                    return false;
            }
        }

        // Pixels per second over the last 100 ms of the sequence.
        float Velocity(Func<MotionEvent, float> pos)
        {
            var last = moves[moves.Count - 1];
            var first = moves.First(m => m.EventTime >= last.EventTime - 100);
            long dt = last.EventTime - first.EventTime;
            float v = dt == 0 ? 0 : (pos(last) - pos(first)) * 1000f / dt;
            return Math.Max(-MaxFlingVelocity, Math.Min(MaxFlingVelocity, v));
        }

        /// <summary>
        /// Lacks the OnSingleTapUp, OnShowPress and double-tap callbacks of Android's
        /// SimpleOnGestureListener, so double taps are never reported here.
        /// </summary>
        public class SimpleOnGestureListener : Java.Lang.Object
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }
}
