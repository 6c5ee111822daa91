using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CamBam;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;
using PointsAdd;
using Xunit;

public class PluginTests
{
	class TestView : CADView
	{
		public void Press(double x, double y)
		{
			// Inverts ScreenToDrawing at 4 pixels a unit and a 20-pixel margin; with Height 400,
			// (50, 0.5) becomes pixel (220, 378), and the int cast truncates any fraction.
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, (int)(20 + 4 * x), (int)(Height - 20 - 4 * y), 0));
		}

		public void Escape()
		{
			OnKeyDown(new KeyEventArgs(Keys.Escape));
		}
	}

	CamBamUI ui = new CamBamUI();
	/// <summary>
	/// ScreenToDrawing reads Height, so Press and the view must agree on it for clicks to
	/// round-trip.
	/// </summary>
	TestView view = new TestView { Height = 400 };
	Polyline line = new Polyline(new Point3F(0, 0, 0), new Point3F(100, 0, 0), new Point3F(100, 60, 0));
	Polyline other = new Polyline(new Point3F(20, 30, 0), new Point3F(60, 90, 0));
	StringWriter log = new StringWriter();

	public PluginTests()
	{
		CamBamUI.MainUI = ui;
		ui.ActiveView = view;
		ThisApplication.TopWindow = new Form { MainMenuStrip = new MenuStrip { Enabled = false } };
		CamBamConfig.Defaults.SnapToPoints = false;
		view.CADFile.Add(line);
		view.CADFile.Add(other);
		// (50, 0) lies on the first segment of `line`, so `line` becomes the selection the command
		// works on; `other` is far beyond the 1.25-unit pick distance.
		view.Press(50, 0);
		// Redirected after setup, so `log` holds only what the command writes through
		// AddLogMessage.
		Console.SetOut(log);
	}

	// Starts the command as the host does, and hands it one step a timer tick while its loop runs.
	void Run(Action start, params Action[] steps)
	{
		Queue<Action> queue = new Queue<Action>(steps);
		// A Windows Forms timer ticks only while this thread pumps messages, so steps run only
		// inside start().
		Timer timer = new Timer { Interval = 20 };
		// A tick waits until the loop has armed the point select again: two may fall in one DoEvents.
		timer.Tick += (s, e) => { if (view.CurrentEditMode != null) queue.Dequeue()(); };
		timer.Start();
		start();
		// Stopped once the command returns, so no tick fires into the asserts.
		timer.Stop();
	}

	void Start()
	{
		// Calls the click handler directly with a null sender, bypassing the menus.
		CamBamInit.plugin_clicked(null, EventArgs.Empty);
	}

	[Fact]
	public void InitPluginAddsTheCommandToBothPolylineMenus()
	{
		CamBamInit.InitPlugin(ui);
		ToolStripMenuItem edit = (ToolStripMenuItem)ui.Menus.mnuEdit.DropDownItems["mnuEditPolyline"];
		ToolStripMenuItem context = (ToolStripMenuItem)ui.ViewContextMenus.PolylineContextMenu.Items["mnuPolyline"];
		foreach (ToolStripMenuItem menu in new[] { edit, context })
		{
			// The command is expected as the last item appended to each Polyline submenu.
			ToolStripItem item = menu.DropDownItems[menu.DropDownItems.Count - 1];
			string prompt = null;
			Run(item.PerformClick, () => prompt = view.CurrentEditMode.Prompt, view.Escape);
			Assert.Equal("Poly Add Points", item.Text);
			Assert.StartsWith("Points; LeftClick to Insert", prompt);
		}
	}

	[Fact]
	public void TheCommandMarksTheVerticesAndTurnsSnapOn()
	{
		Point3F[] markers = null;
		bool snap = false;
		// Read mid-command, because Escape is expected to undo both.
		Run(Start, () => snap = CamBamConfig.Defaults.SnapToPoints, () => markers = view.CADFile.Entities.OfType<PointList>().SelectMany(list => list.Points).ToArray(), view.Escape);
		Assert.True(snap);
		Assert.Equal(line.Points.Select(item => item.Point), markers);
	}

	[Fact]
	public void AClickNearTheLineInsertsAVertexAndOtherClicksAddNothing()
	{
		Point3F[] circles = null;
		// 2 pixels off the line; on a vertex; 4 pixels off the line.
		Run(Start, () => view.Press(50, 0.5), () => view.Press(100, 0), () => view.Press(70, 1), () => circles = view.CADFile.Entities.OfType<Mypointlist>().Single().Points.ToArray(), view.Escape);
		// Expected X values: one vertex at 50 inserted between (0,0) and (100,0); the vertex at
		// (100,60) keeps X 100.
		Assert.Equal(new[] { 0.0, 50, 100, 100 }, line.Points.Select(item => item.Point.X));
		Assert.Equal(new[] { new Point3F(50, 0, 0) }, circles);
		Assert.Equal("1 Point Added\nDuplicate Point Not Added\n", log.ToString().Replace("\r", ""));
		Assert.Equal(new[] { "Poly Add Points", "Insert Point", "Insert Point" }, ui.UndoBuffer.UndoPoints.Select(point => point.Key));
	}

	[Fact]
	public void EscapeEndsTheCommandAndRestoresWhatItChanged()
	{
		// A fresh instance, so Assert.Same proves the command restores this exact layer.
		Layer layer = view.CADFile.ActiveLayer = new Layer();
		Run(Start, view.Escape);
		Assert.Null(view.CurrentEditMode);
		Assert.Equal(new Entity[] { line, other }, view.CADFile.Entities);
		Assert.False(CamBamConfig.Defaults.SnapToPoints);
		Assert.Same(layer, view.CADFile.ActiveLayer);
		Assert.True(ThisApplication.TopWindow.MainMenuStrip.Enabled);
	}

	[Fact]
	public void AClickOnAnotherPolylineEndsTheCommand()
	{
		// (40, 60) is the midpoint of `other`, from (20,30) to (60,90), with t = 2600 / 5200 =
		// 0.5, so the click lands on `other` at distance 0.
		Run(Start, () => view.Press(40, 60));
		Assert.Null(view.CurrentEditMode);
		Assert.Equal(new Entity[] { line, other }, view.CADFile.Entities);
		Assert.Equal(3, line.Points.Count);
	}
}
