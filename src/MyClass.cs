// CamBam Plugin to Add a Point to an existing Polyline
using System;
using System.Linq;
using System.Windows.Forms;
using CamBam.Util;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;
using System.Drawing;
using CamBam;


namespace PointsAdd
{
	public class MyClass
	{
		/// <summary>
		/// These static fields are read once, when the type is first used. MyMain reads them again
		/// so that each run works on the view and file active at that moment.
		/// </summary>
		public static CamBam.UI.ICADView view = CamBam.UI.CamBamUI.MainUI.ActiveView;
		public static CADFile myfile = view.CADFile;
 
		private System.Drawing.PointF pf = new System.Drawing.PointF(0, 0);
		private PointSelectEditMode em = new PointSelectEditMode(view);
		private Polyline nearpoly = new Polyline();
		private Point3F nearest3f, pt1;
		private Vector2F nearestNormal; 
		private double PixelDistance;
		private PointList Existing_pointlist = new PointList();

		/// <summary>
		/// Holds markers for the points added in this session, which Mypointlist.Paint draws as
		/// hollow circles. It is added to the file for display and removed again on exit.
		/// </summary>
		private Mypointlist Temp_pointlist = new Mypointlist();
		bool Quit;
		public static bool SnapToPoints_State;
		int nearestSeg;
		public static int polyid, locpos, locpos2, locpos3;
		public CamBam.CAD.Layer polylayer; 
		public CamBam.CAD.Layer activelayer;

		/// <summary>
		/// Works only when exactly one entity is selected and that entity is a polyline but not a
		/// PolyRectangle. The undo point is recorded before any change. Snapping to points is
		/// forced on so that clicks can land on existing vertices. The polyline's layer stays
		/// active until InsertAPoint returns.
		/// </summary>
		public void MyMain()
		{
			view = CamBamUI.MainUI.ActiveView;
			myfile = view.CADFile;

			em.OnReturnOK += new EventHandler(PointSelect_OnReturnOK);
			em.OnReturnCancel += new EventHandler(PointSelect_OnReturnCancel);
			if (view.SelectedEntities.Length != 1)
			{
				MessageBox.Show(TextTranslation.Translate("Please Select One Item Only"));
				return;
			}
			foreach (Entity ent in view.SelectedEntities)
			{
				if (ent is Polyline && !(ent is PolyRectangle))
				{
					CamBamUI.MainUI.UndoBuffer.AddUndoPoint("Poly Add Points");
					CamBamUI.MainUI.UndoBuffer.Add(ent);

					polyid = ent.ID;
					SnapToPoints_State = CamBamConfig.Defaults.SnapToPoints;
					if (!CamBamConfig.Defaults.SnapToPoints)
					{
						CamBamConfig.Defaults.SnapToPoints = true;
					}

					activelayer = myfile.ActiveLayer;
					polylayer = ent.Layer;
					myfile.ActiveLayer  = polylayer;
					
					

					DisplayExistingPoints();
					InsertAPoint();
					// This line is reached only after InsertAPoint's loop ends, so the original
					// active layer is restored once editing is over.
					myfile.ActiveLayer = activelayer;

				}

				else
				{
					MessageBox.Show(TextTranslation.Translate("Polylines Only ! - Please Convert to Polylines and try again"));
				}

			 
				
			}
		}
		/// <summary>
		/// Blocks the caller until ExitEditMode sets Quit. The loop re-arms the point-select mode
		/// after each pick and pumps Windows messages with DoEvents, so the click handlers run
		/// inside this loop.
		/// </summary>
		public void InsertAPoint()
		{
			Quit = false; 
			myfile.Add(Temp_pointlist);
			
			em.DefaultValue = null;
			em.Prompt = TextTranslation.Translate("Points; LeftClick to Insert, Shift + LeftClick to Delete, Esc to end");
			view.SetEditMode(em);
			view.RepaintEditMode();
			do
			{
				em.Repeat();
				view.SetEditMode(em);
				System.Windows.Forms.Application.DoEvents();
			}
			while (!Quit);
			return;
		}
		/// <summary>
		/// Each picked point goes to InsertNearestPoint only while the selected entity is still the
		/// polyline picked in MyMain. If the selection holds any other entity, editing ends.
		/// </summary>
		private void PointSelect_OnReturnOK(object sender, EventArgs e)
		{
			if (sender is PointSelectEditMode)
			{
				foreach (Entity ent in view.SelectedEntities)
				{
					if (ent.ID == polyid)
					{
						if (((PointSelectEditMode)sender).ReturnValue is Point3F)
						{
							Point3F A_point = (Point3F)((PointSelectEditMode)sender).ReturnValue;
							InsertNearestPoint((Point2F)A_point);
						}
					}
					else
					{
						ExitEditMode();
						return;
					}
				}
			}
			return;
		}
		private void PointSelect_OnReturnCancel(object sender, EventArgs e)
		{
			ExitEditMode();
		}
		private void ExitEditMode()
		{
			Quit = true;
			myfile.RemovePrimitive(Temp_pointlist);
			myfile.RemovePrimitive(Existing_pointlist);
			CamBamConfig.Defaults.SnapToPoints = SnapToPoints_State;
			view.RefreshView();
			ThisApplication.TopWindow.MainMenuStrip.Enabled = true;
		}
	/// <summary>
	/// Snaps the click to the nearest point on the polyline and, if it is within the tolerance,
	/// inserts it as a vertex. If RemoveDuplicatePoints then returns false, the vertex is new and
	/// gets a marker. If it returns true, the click fell on an existing vertex. Shift deletes that
	/// vertex from the polyline and from both marker lists; without Shift the click is logged as a
	/// duplicate.
	/// </summary>
	public void InsertNearestPoint(Point2F A_point)
		{
			foreach (Entity ent in view.SelectedEntities)
			{
				nearpoly = ent as Polyline;
				nearest3f = nearpoly.GetNearestPoint(A_point, out nearestNormal, out nearestSeg, true);
				Vector2F vect = new Vector2F(nearest3f, A_point);
				GetPixelDistance();
				 
				// Clicks farther than the tolerance from the line are ignored, and record no undo point.
				if (vect.Length < PixelDistance)
				{
					CamBamUI.MainUI.UndoBuffer.AddUndoPoint("Insert Point");
					CamBamUI.MainUI.UndoBuffer.Add(nearpoly);
					CamBamUI.MainUI.UndoBuffer.Add(Temp_pointlist);

					nearpoly.InsertPoint(nearest3f, 0);


                    
 					if (!nearpoly.RemoveDuplicatePoints(0.001))
					{
						Temp_pointlist.Points.Add(nearest3f);
						nearpoly.Update();
						ThisApplication.AddLogMessage(TextTranslation.Translate("1 Point Added"));
					}
					else

					if (Control.ModifierKeys == Keys.Shift)
					{
						// getlocation compares coordinates exactly, so the vertex is found only
						// when nearest3f equals its stored coordinates. A result of -1 leaves the
						// polyline unchanged.
						if( (locpos = getlocation(nearest3f, nearpoly)) != -1)
						{
							nearpoly.Points.RemoveAt(locpos);
							ThisApplication.AddLogMessage(TextTranslation.Translate("Point Deleted"));
							nearpoly.Update();
							if ((locpos2 = getlistlocation(nearest3f, Temp_pointlist)) != -1)
							{ 
							 	Temp_pointlist.Points.RemoveAt(locpos2);
								Temp_pointlist.Update();
							}
							 
							if ((locpos3 = getlistlocation(nearest3f, Existing_pointlist)) != -1)
							{ 
							 	Existing_pointlist.Points.RemoveAt(locpos3);
								Existing_pointlist.Update();
							}

							// A polyline left with no vertices is removed from the drawing.
							if (nearpoly.Points.Count < 1)
							{
								myfile.RemovePrimitive(nearpoly);
							}
						}
					}
					else
					{						
						ThisApplication.AddLogMessage(TextTranslation.Translate("Duplicate Point Not Added"));
					}
				}

			}
		 
			view.RefreshView();
		}
		/// <summary>
		/// Linear scan that returns the first index whose X, Y and Z all equal locpoint exactly, or
		/// -1 if none does. For example, looking for (5,0,0) in the vertices (0,0,0), (5,0,0)
		/// returns 1.
		/// </summary>
		private  int  getlocation(Point3F locpoint, Polyline locpoly)
		{
			for (int i = 0; i < locpoly.Points.Count; i++)
			{
				if (locpoint.X == locpoly.Points[i].Point.X && locpoint.Y == locpoly.Points[i].Point.Y && locpoint.Z == locpoly.Points[i].Point.Z)
				{
					return i;
				}
			  
			} return -1;
		}

		/// <summary>
		/// Same exact-match search as getlocation, but over a marker list instead of polyline
		/// vertices.
		/// </summary>
		private int getlistlocation(Point3F locpoint , PointList locplist)
		{
			for (int i = 0; i < locplist.Points.Count; i++)
			{
				if (locpoint.X == locplist.Points[i].X && locpoint.Y == locplist.Points[i].Y && locpoint.Z == locplist.Points[i].Z)
				{
					return i;
				}

			}
			return -1;
		}
		
		/// <summary>
		/// Converts the screen point pf, and a point 3 pixels to its right, into drawing
		/// coordinates. The X difference is the click tolerance in drawing units, so it follows the
		/// zoom: at 0.5 units per pixel it is 1.5.
		/// </summary>
		public void GetPixelDistance()
		{
			pt1 = view.ScreenToDrawing(pf);
			pf.X += 3;
			Point3F pt2 = view.ScreenToDrawing(pf);
			

			PixelDistance = pt2.X - pt1.X;
		}
		/// <summary>
		/// Copies the current vertices into Existing_pointlist as markers. Existing_pointlist is never
		/// cleared, so after a delete the markers come only from the removal handling.
		/// </summary>
		public void DisplayExistingPoints()
		{ 
			foreach (Entity ent in view.SelectedEntities)
			{
				Polyline pl = ent as Polyline;
				foreach (PolylineItem item in pl.Points)
				{
					Existing_pointlist.Points.Add(item.Point);
				}
			}
			myfile.Add(Existing_pointlist);
			view.RefreshView();
		}
	}
	/// <summary>
	/// A point list that paints each point as a hollow-circle icon of size 10, in the selection
	/// colour, with a line width of 2.
	/// </summary>
	public class Mypointlist : PointList
	{
		CamBam.UI.Display3DIcons Icon = CamBam.UI.Display3DIcons.CircleHollow;
		float IconSize = 10;
		int idx;

		public Mypointlist()
			: base()
		{
		}
		public override void Paint(CamBam.UI.Display3D d3d)
		{
			d3d.LineWidth = 2;
			d3d.LineColor = CamBamConfig.Defaults.SelectColor;

			for (idx = 0; idx < Points.Count; idx++)
			{
				d3d.DrawIcon(Points[idx], Icon, IconSize);
			}
		}
	}
}
