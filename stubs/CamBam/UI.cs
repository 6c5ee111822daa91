// Stand-in for the host program's API (CamBam.UI): only what the plug-in calls, not the host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CamBam.CAD;
using CamBam.Geom;

namespace CamBam.UI
{
	public class CamBamUI
	{
		public static CamBamUI MainUI;
		public ICADView ActiveView = new CADView();
		public Menus Menus = new Menus();
		public ViewContextMenus ViewContextMenus = new ViewContextMenus();
		public UndoBuffer UndoBuffer = new UndoBuffer();
	}

	public class Menus
	{
		public ToolStripMenuItem mnuEdit = new ToolStripMenuItem("Edit", null, new ToolStripMenuItem("Polyline") { Name = "mnuEditPolyline" });
	}

	public class ViewContextMenus
	{
		public ContextMenuStrip PolylineContextMenu = new ContextMenuStrip();

		public ViewContextMenus()
		{
			PolylineContextMenu.Items.Add(new ToolStripMenuItem("Polyline") { Name = "mnuPolyline" });
		}
	}

	public class UndoBuffer
	{
		public List<KeyValuePair<string, List<Entity>>> UndoPoints = new List<KeyValuePair<string, List<Entity>>>();

		public void AddUndoPoint(string name)
		{
			UndoPoints.Add(new KeyValuePair<string, List<Entity>>(name, new List<Entity>()));
		}

		public void Add(Entity ent)
		{
			UndoPoints.Last().Value.Add(ent);
		}
	}

	public interface ICADView
	{
		CADFile CADFile { get; }
		Entity[] SelectedEntities { get; }
		PointSelectEditMode CurrentEditMode { get; }
		void SetEditMode(PointSelectEditMode mode);
		void RepaintEditMode();
		void RefreshView();
		Point3F ScreenToDrawing(PointF p);
	}

	public class CADView : Control, ICADView
	{
		// Drawn at 4 pixels a unit, y up, the origin 20 pixels in from the bottom-left; picks within 5 pixels.
		const float Zoom = 4, Origin = 20, Pick = 5 / Zoom;
		List<Entity> selection = new List<Entity>();

		public CADFile CADFile { get; } = new CADFile();
		public PointSelectEditMode CurrentEditMode { get; private set; }

		public Entity[] SelectedEntities
		{
			get { return selection.ToArray(); }
		}

		public void SetEditMode(PointSelectEditMode mode)
		{
			if (mode != CurrentEditMode)
			{
				CurrentEditMode = mode;
				Invalidate();
			}
		}

		public void RepaintEditMode()
		{
			Invalidate();
		}

		public void RefreshView()
		{
			Invalidate();
		}

		public Point3F ScreenToDrawing(PointF p)
		{
			return new Point3F((p.X - Origin) / Zoom, (Height - Origin - p.Y) / Zoom, 0);
		}

		internal PointF DrawingToScreen(Point3F p)
		{
			return new PointF((float)p.X * Zoom + Origin, Height - Origin - (float)p.Y * Zoom);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Display3D d3d = new Display3D { Graphics = e.Graphics, View = this };
			foreach (Entity ent in CADFile.Entities)
			{
				d3d.LineWidth = 1;
				d3d.LineColor = selection.Contains(ent) ? CamBamConfig.Defaults.SelectColor : ForeColor;
				ent.Paint(d3d);
			}
			if (CurrentEditMode != null)
			{
				e.Graphics.DrawString(CurrentEditMode.Prompt, Font, Brushes.Black, 2, 2);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			if (e.Button == MouseButtons.Right)
			{
				CamBamUI.MainUI.ViewContextMenus.PolylineContextMenu.Show(this, e.Location);
				return;
			}
			Point3F value = ScreenToDrawing(e.Location);
			Point2F p = (Point2F)value;
			Polyline hit = CADFile.Entities.OfType<Polyline>().OrderBy(pl => Distance(pl, p)).FirstOrDefault(pl => Distance(pl, p) <= Pick);
			if (ModifierKeys != Keys.Control)
			{
				selection.Clear();
			}
			if (hit != null && !selection.Contains(hit))
			{
				selection.Add(hit);
			}
			Invalidate();
			PointSelectEditMode mode = CurrentEditMode;
			if (mode != null)
			{
				if (CamBamConfig.Defaults.SnapToPoints)
				{
					value = CADFile.Entities.OfType<Polyline>().SelectMany(pl => pl.Points).Select(item => item.Point)
						.Where(v => new Vector2F(v, p).Length <= Pick).OrderBy(v => new Vector2F(v, p).Length).DefaultIfEmpty(value).First();
				}
				CurrentEditMode = null;
				mode.Return(value);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			PointSelectEditMode mode = CurrentEditMode;
			if (e.KeyCode == Keys.Escape && mode != null)
			{
				CurrentEditMode = null;
				mode.Return(null);
			}
		}

		static double Distance(Polyline pl, Point2F p)
		{
			Vector2F normal;
			int segment;
			pl.GetNearestPoint(p, out normal, out segment, true);
			return normal.Length;
		}
	}

	public class PointSelectEditMode
	{
		public string Prompt;
		public object DefaultValue, ReturnValue;
		public event EventHandler OnReturnOK, OnReturnCancel;

		public PointSelectEditMode(ICADView view)
		{
		}

		public void Repeat()
		{
			ReturnValue = null;
		}

		// Called by the view once the mode has ended: a clicked point, or null for Escape.
		internal void Return(object value)
		{
			ReturnValue = value;
			EventHandler handler = value == null ? OnReturnCancel : OnReturnOK;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}

	public enum Display3DIcons
	{
		Square,
		CircleHollow
	}

	public class Display3D
	{
		internal Graphics Graphics;
		internal CADView View;
		public float LineWidth = 1;
		public Color LineColor = Color.Black;

		public void DrawIcon(Point3F p, Display3DIcons icon, float size)
		{
			PointF s = View.DrawingToScreen(p);
			using (Pen pen = new Pen(LineColor, LineWidth))
			{
				if (icon == Display3DIcons.CircleHollow)
				{
					Graphics.DrawEllipse(pen, s.X - size / 2, s.Y - size / 2, size, size);
				}
				else
				{
					Graphics.DrawRectangle(pen, s.X - size / 2, s.Y - size / 2, size, size);
				}
			}
		}

		internal void DrawLines(IEnumerable<Point3F> points)
		{
			PointF[] screen = points.Select(View.DrawingToScreen).ToArray();
			if (screen.Length > 1)
			{
				using (Pen pen = new Pen(LineColor, LineWidth))
				{
					Graphics.DrawLines(pen, screen);
				}
			}
		}
	}
}
