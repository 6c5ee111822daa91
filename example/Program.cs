// Does the host program's part, and no more: builds its main window around the stand-in view, puts a
// small drawing into the file and loads the plug-in by calling CamBamInit.InitPlugin, as the host does.
using System;
using System.Windows.Forms;
using CamBam;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;

static class Program
{
	[STAThread]
	static void Main()
	{
		CamBamUI ui = CamBamUI.MainUI = new CamBamUI();
		Form form = new Form { Text = "Poly Add Points", Width = 720, Height = 520, MainMenuStrip = new MenuStrip() };
		form.MainMenuStrip.Items.Add(ui.Menus.mnuEdit);
		Control view = (Control)ui.ActiveView;
		view.Dock = DockStyle.Fill;
		form.Controls.Add(view);
		form.Controls.Add(form.MainMenuStrip);
		ThisApplication.TopWindow = form;

		CADFile file = ui.ActiveView.CADFile;
		file.Add(new Polyline(new Point3F(0, 0, 0), new Point3F(100, 0, 0), new Point3F(100, 60, 0)));
		file.Add(new Polyline(new Point3F(20, 30, 0), new Point3F(60, 90, 0)));
		file.Add(new PolyRectangle(new Point3F(120, 10, 0), 40, 30));

		PointsAdd.CamBamInit.InitPlugin(ui);
		Application.Run(form);
	}
}
