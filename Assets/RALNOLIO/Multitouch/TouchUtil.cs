/*
 * Small geometry types and helpers for the gesture code. Point, Size and Vector are mutable pairs
 * of doubles. TouchUtil compares values within a tolerance, interpolates, measures the angle
 * between vectors, rotates and scales a point about a centre, maps a movement vector to four or
 * eight directions, and intersects two segments. Several helpers change their arguments in place,
 * so a caller that reuses a Point or Vector afterwards sees the changed values.
 */
using System;
using System.Linq;

namespace RALNOLIO.Multitouch
{
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
        public double X { get; set; }
        public double Y { get; set; }        

        public static Point Subtract(Point p1, Size s)
        {
            return new Point(p1.X - s.Width, p1.Y - s.Height);
        }

        public static Point Subtract(Point p1, Point p2)
        {
            return new Point(p1.X - p2.X, p1.Y - p2.Y);
        }

        /// <summary>
        /// Distance from the origin, so Subtract(a, b).Length is the distance between a and b; for
        /// example, (3,4) gives 5.
        /// </summary>
        public double Length
        {
            get
            {
                return Math.Sqrt(X * X + Y * Y);
            }
        }

    }

    public class Size
    {
        public Size(Point pt)
        {
            Width = pt.X;
            Height = pt.Y;
        }

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class Vector
    {	
        public Vector()
        {
            X = Y = 0;
        }
        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }
        public double X { get; set; }

        public double Y { get; set; }

		/// <summary>
		/// Scales the vector to length 1 in place and throws on a zero vector.
		/// </summary>
		public void Normalize ()
		{
			double length = Math.Sqrt (X * X + Y * Y);
			if (length == 0) {
				throw new Exception ("Vector Normalize divide 0");
			}
			X /= length;
			Y /= length;
		}
    }

    class TouchUtil
    {        
        private const double Epsilon = 1.53e-06;
        internal const double RADIAN2DEGREEFACTOR = 180 / Math.PI;

		public TouchUtil ()
		{
		}

        /// <summary>
        /// Exact equality is tested first, so equal infinities count as close; otherwise the
        /// difference must lie strictly within ±Epsilon.
        /// </summary>
        internal static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            double delta = value1 - value2;
            return ((delta < Epsilon) && (delta > -Epsilon));
        }

        /// <summary>
        /// Ratio 0 gives pt1, 0.5 the midpoint and 1 gives pt2; for example, (0,0) and (10,4) at
        /// 0.5 give (5,2).
        /// </summary>
        internal static Point Interpolate(Point pt1, Point pt2, double ratio)
        {
            double x = pt1.X + (pt2.X - pt1.X) * ratio;

            double y = pt1.Y + (pt2.Y - pt1.Y) * ratio;

            return new Point(x, y);
        }

        static double DotProduct(Vector v1, Vector v2)
        {
            return (v1.X * v2.X + v1.Y * v2.Y);
        }

        /// <summary>
        /// Normalizes both arguments in place, throwing if either has zero length, and returns the
        /// angle between them in radians, from 0 to π. The dot product is clamped because rounding
        /// can push it just past ±1, where Acos returns NaN.
        /// </summary>
        internal static double RadianBetween(Vector v1, Vector v2)
        {
            v1.Normalize();
            v2.Normalize();
            double dot = v1.X * v2.X + v1.Y * v2.Y;
            if (dot > 1)
                dot = 1;
            if (dot < -1) {
            	dot = -1;
            }
            return System.Math.Acos (dot);
        }

        /// <summary>
        /// Rotate/Scale an outPt around the centerPt with some radian
        /// </summary>
        /// <param name="centerPt">The center point</param>
        /// <param name="outPt">The point will be transformed</param>
        /// <param name="rotateRadian">Rotate radian</param>
        internal static void TransformPointAroundPoint(Point centerPt, double rotateRadian,
            double scaleRatioX,double scaleRatioY,ref Point outPt)
        {
            // Works in polar form: it takes the point's distance and angle from the centre, adds
            // rotateRadian, then scales the x and y offsets separately. Example: centre (0,0),
            // point (1,0), rotation π/2 and scales 2 and 1 give about (0,1).
            double len = Point.Subtract(outPt, centerPt).Length;
			double radian = Math.Atan2 (outPt.Y - centerPt.Y, outPt.X - centerPt.X);
			double deltX = len * Math.Cos (radian + rotateRadian);
			outPt.X = centerPt.X + deltX * scaleRatioX;
			double deltY = len * Math.Sin (radian + rotateRadian);
			outPt.Y = deltY * scaleRatioY + centerPt.Y;
		}
		#region gesture direction calculate

		public static Direction Cal4Direction (Vector vect)
		{
			Direction[] directions = new Direction[] {
				Direction.UP,
				Direction.DOWN,
				Direction.LEFT,
				Direction.RIGHT
			};
			Direction dire = directions [0];
			// The larger component decides the direction. Ties go horizontal, so a zero vector
			// gives LEFT. Positive y maps to DOWN, so y is taken to grow downward.
			if (Math.Abs (vect.Y) > Math.Abs (vect.X)) {
				dire = vect.Y > 0 ? directions [1] : directions [0];
			} else {
				dire = vect.X > 0 ? directions [3] : directions [2];
			}
			return dire;
		}

		public static Direction Cal8Direction (Vector vect)
		{
			// Splits the circle into 45-degree sectors centred on each direction, with each
			// sector's upper bound inclusive. Whatever no branch matches is LEFT; that is the
			// sector around ±180. Example: (1,1) is at 45 degrees, so it gives DOWNRIGHT.
			double radian = Math.Atan2 (vect.Y, vect.X);
			double degrees = radian * RADIAN2DEGREEFACTOR;           
			Direction dire = Direction.UP;
			if (degrees <= 22.5 && degrees > -22.5)
			{	                
				dire = Direction.RIGHT;
			}
			else  if (degrees <= 67.5 && degrees > 22.5)
			{	                
				dire = Direction.DOWNRIGHT;
			}
			else if (degrees <= 112.5 && degrees > 67.5)
			{	                
				dire = Direction.DOWN;
			}
			else if (degrees <= 157.5 && degrees > 112.5)
			{	               
				dire = Direction.DOWNLEFT;
			}               
			else if (degrees <= -22.5 && degrees > -67.5)
			{	               
				dire = Direction.UPRIGHT;
			}
			else if (degrees <= -67.5 && degrees > -112.5)
			{
				dire = Direction.UP;
			}
			else if (degrees <= -112.5 && degrees > -157.5)
			{
				dire = Direction.UPLEFT;
			}
			else
			{	                
				dire = Direction.LEFT;
			}
			return dire;
		}

		/// <summary>
		/// Intersects the segment from startPt1 along v1 with the segment from startPt2 along v2,
		/// using slope-intercept lines. Returns null when the slopes are equal or when the crossing
		/// x lies outside either segment's x-range. A vertical segment has infinite slope, so the
		/// crossing x is taken from its start point.
		/// </summary>
		public static Point vectorCrossing (Point startPt1, Vector v1, Point startPt2, Vector v2)
		{
			double rx = 0;
			double ry = 0;
			
			double k1 = v1.Y / v1.X;
			double k2 = v2.Y / v2.X;
			if (k1 == k2) {
				return null;
			}
			if (double.IsInfinity (k2)) {
				rx = startPt2.X;
				if (isInRange (rx, startPt1.X, startPt1.X + v1.X) && isInRange (rx, startPt2.X, startPt2.X + v2.X)) {
					ry = startPt1.Y - k1 * (startPt1.X - rx);
					return new Point (rx, ry);
				}
			} else if (double.IsInfinity (k1)) {
				rx = startPt1.X;
				if (isInRange (rx, startPt1.X, startPt1.X + v1.X) && isInRange (rx, startPt2.X, startPt2.X + v2.X)) {
					ry = startPt2.Y - k2 * (startPt2.X - rx);
					return new Point (rx, ry);
				}
			} else {
				double b1 = startPt1.Y - k1 * startPt1.X;
				double b2 = startPt2.Y - k2 * startPt2.X;
				rx = (b2 - b1) / (k1 - k2);
				if (isInRange (rx, startPt1.X, startPt1.X + v1.X) && isInRange (rx, startPt2.X, startPt2.X + v2.X)) {
					ry = k1 * rx + b1;
					return new Point (rx, ry);
				}
			}
			return null;
		}

		private static bool isInRange (double v, double v1, double v2)
		{
			double minv = Math.Min (v1, v2);
			double maxv = Math.Max (v1, v2);
			return v >= minv && v <= maxv;
		}
		#endregion	
	}
}
