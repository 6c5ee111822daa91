// Stand-in for the host program's API (CamBam.Geom): only what the plug-in calls, not the host.
using System;

namespace CamBam.Geom
{
	public struct Point3F
	{
		public double X, Y, Z;

		public Point3F(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	public struct Point2F
	{
		public double X, Y;

		public static explicit operator Point2F(Point3F p)
		{
			return new Point2F { X = p.X, Y = p.Y };
		}
	}

	public struct Vector2F
	{
		public double X, Y;

		public Vector2F(Point3F from, Point2F to)
		{
			X = to.X - from.X;
			Y = to.Y - from.Y;
		}

		public double Length
		{
			get { return Math.Sqrt(X * X + Y * Y); }
		}
	}
}
