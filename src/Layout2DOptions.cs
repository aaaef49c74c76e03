/*
 * Holds a 2D layout position that tells listeners when it changes. Position2D starts at -1,-1,
 * which IsValid treats as unset. It raises PositionChanged only when a coordinate actually takes a
 * new value. MoveTo and FromPoint update both coordinates with at most one event, while setting X
 * and then Y can raise two.
 */
using System;

using System.Drawing;

namespace QuaraRix.Shared
{
    [Serializable]
    public class Layout2DOptions
    {
        [Serializable]
        public class Position2D
        {
            public event PositionChangedHandler PositionChanged;
            public delegate void PositionChangedHandler(object sender, EventArgs args);

            /// <summary>
            /// -1 marks an unset coordinate, and any negative value fails IsValid.
            /// </summary>
            private int _x = -1;
            private int _y = -1;

            public Position2D()
            {
            }

            public Position2D(int x, int y)
            {
                // The constructors go through the setters, but a new object has no subscribers
                // yet, so no event is raised.
                this.X = x;
                this.Y = y;
            }

            public Position2D(Point pt)
            {
                this.X = pt.X;
                this.Y = pt.Y;
            }

            public int X
            {
                get { return _x; }
                set
                {
                    bool changed = this._x != value;
                        _x = value;

                    if (changed)
                        if (PositionChanged != null) { PositionChanged.Invoke(this, new EventArgs()); }
                }
            }

            public int Y
            {
                get { return _y; }
                set
                {
                    bool changed = this._y != value;
                    _y = value;

                    if (changed)
                        if (PositionChanged != null) { PositionChanged.Invoke(this, new EventArgs()); }
                }
            }

            public bool IsValid()
            {
                return (X >= 0) && (Y >= 0);
            }

            public Point ToPoint()
            {
                return new Point(X, Y);
            }

            public void MoveTo(int x, int y)
            {
                // Compares with the backing fields and writes them directly, so a move of both
                // coordinates raises one event. For example, moving from 3,4 to 5,4 fires once.
                bool changed = (x != _x) || (y != _y);
                _x = x;
                _y = y;    

                if (changed)
                    if (PositionChanged != null) { PositionChanged.Invoke(this, new EventArgs()); }
            }

            public void FromPoint(Point pt)
            {
                bool changed = (pt.X != _x) || (pt.Y != _y);
                _x = pt.X;
                _y = pt.Y;

                if (changed)
                    if (PositionChanged != null) { PositionChanged.Invoke(this, new EventArgs()); }
            }
        }

        /// <summary>
        /// Replacing Position with a new object does not carry over the handlers attached to the
        /// old one.
        /// </summary>
        public Position2D Position { get; set; } = new Position2D();

        public Layout2DOptions()
        {
        }
    }
}
