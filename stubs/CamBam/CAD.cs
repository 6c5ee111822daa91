// Stand-in for the host program's API (CamBam.CAD): only what the plug-in calls, not the host.
using System;
using System.Collections.Generic;
using System.Linq;
using CamBam.Geom;
using CamBam.UI;

namespace CamBam.CAD
{
	public class Layer
	{
	}

	public abstract class Entity
	{
		public int ID;
		public Layer Layer;

		public abstract void Paint(Display3D d3d);
	}

	public class CADFile
	{
		public List<Entity> Entities = new List<Entity>();
		public Layer ActiveLayer = new Layer();
		int lastID;

		public void Add(Entity ent)
		{
			ent.ID = ++lastID;
			ent.Layer = ActiveLayer;
			Entities.Add(ent);
		}

		public void RemovePrimitive(Entity ent)
		{
			Entities.Remove(ent);
		}
	}

	public class PolylineItem
	{
		public Point3F Point;
	}

	public class Polyline : Entity
	{
		public List<PolylineItem> Points = new List<PolylineItem>();
		public bool Closed;

		public Polyline(params Point3F[] points)
		{
			Points.AddRange(points.Select(p => new PolylineItem { Point = p }));
		}

		// A point at a vertex comes back as exactly that vertex.
		public Point3F GetNearestPoint(Point2F p, out Vector2F normal, out int segment, bool includeEnds)
		{
			Point3F nearest = Points[0].Point;
			segment = 0;
			for (int i = 0; i < (Closed ? Points.Count : Points.Count - 1); i++)
			{
				Point3F a = Points[i].Point, b = Points[(i + 1) % Points.Count].Point;
				double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
				double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len));
				Point3F q = t == 0 ? a : t == 1 ? b : new Point3F(a.X + t * dx, a.Y + t * dy, a.Z + t * (b.Z - a.Z));
				if (new Vector2F(q, p).Length < new Vector2F(nearest, p).Length)
				{
					nearest = q;
					segment = i;
				}
			}
			normal = new Vector2F(nearest, p);
			return nearest;
		}

		public void InsertPoint(Point3F p, double tolerance)
		{
			Vector2F normal;
			int segment;
			GetNearestPoint((Point2F)p, out normal, out segment, true);
			Points.Insert(segment + 1, new PolylineItem { Point = p });
		}

		public bool RemoveDuplicatePoints(double tolerance)
		{
			int count = Points.Count;
			for (int i = Points.Count - 1; i > 0; i--)
			{
				if (new Vector2F(Points[i].Point, (Point2F)Points[i - 1].Point).Length <= tolerance)
				{
					Points.RemoveAt(i);
				}
			}
			return Points.Count < count;
		}

		// The stand-in keeps no derived geometry, so there is nothing to rebuild.
		public void Update()
		{
		}

		public override void Paint(Display3D d3d)
		{
			d3d.DrawLines(Points.Concat(Points.Take(Closed ? 1 : 0)).Select(item => item.Point));
		}
	}

	public class PolyRectangle : Polyline
	{
		public PolyRectangle(Point3F corner, double width, double height)
			: base(corner, new Point3F(corner.X + width, corner.Y, corner.Z), new Point3F(corner.X + width, corner.Y + height, corner.Z), new Point3F(corner.X, corner.Y + height, corner.Z))
		{
			Closed = true;
		}
	}

	public class PointList : Entity
	{
		public List<Point3F> Points = new List<Point3F>();

		public void Update()
		{
		}

		public override void Paint(Display3D d3d)
		{
			foreach (Point3F p in Points)
			{
				d3d.DrawIcon(p, Display3DIcons.Square, 5);
			}
		}
	}
}
