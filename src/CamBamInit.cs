// CamBam Plugin to Add a Point to an existing Polyline
using CamBam.UI;
using System;
using System.Linq;
using System.Windows.Forms;
using CamBam.Util;
using CamBam.CAD;
using CamBam.Geom;
using CamBam;

namespace PointsAdd
{
	public class CamBamInit
	{
		/// <summary>
		/// Adds one "Poly Add Points" entry to the end of the Edit &gt; Polyline submenu and
		/// another to the end of the polyline submenu of the drawing's right-click menu. Both
		/// entries run plugin_clicked.
		/// </summary>
		public static void InitPlugin(CamBamUI ui)
		{
			string strText = "Poly Add Points";
			ToolStripMenuItem pPointsItem = new ToolStripMenuItem();

			pPointsItem.Text = strText;
			pPointsItem.Click += new EventHandler(plugin_clicked);

			// A second item is needed because a ToolStripItem belongs to only one owner, so
			// inserting the same item into two menus would move it out of the first.
			ToolStripMenuItem pEditPointsItem = new ToolStripMenuItem();
			pEditPointsItem.Text = strText;
			pEditPointsItem.Click += new EventHandler(plugin_clicked);

			for (int item = 0; item < ui.Menus.mnuEdit.DropDownItems.Count; item++)
			{
				ToolStripItem tsi = ui.Menus.mnuEdit.DropDownItems[item];
				if (tsi is ToolStripMenuItem && tsi.Name == "mnuEditPolyline")
				{
					ToolStripMenuItem tsmi = (ToolStripMenuItem)tsi;
					tsmi.DropDownItems.Insert(tsmi.DropDownItems.Count, pEditPointsItem);
					break;
				}
			}

			foreach (ToolStripItem tsi2 in ui.ViewContextMenus.PolylineContextMenu.Items)
			{
				if (tsi2 is ToolStripMenuItem && tsi2.Name == "mnuPolyline")
				{
					ToolStripMenuItem tsmi = (ToolStripMenuItem)tsi2;
					tsmi.DropDownItems.Insert(tsmi.DropDownItems.Count, pPointsItem);
					return;
				}
			}
		}
		/// <summary>
		/// Refuses to start while another edit mode is running, because MyMain installs its own
		/// point-select mode. Otherwise each click builds a fresh MyClass.
		/// </summary>
		public static void plugin_clicked(object sender, EventArgs e)
		{
			if (CamBamUI.MainUI.ActiveView.CurrentEditMode != null)
			{
				MessageBox.Show(TextTranslation.Translate("Exit current Editmode and try again"));
				return;
			}
			MyClass MyPolyP = new MyClass();
			MyPolyP.MyMain();
		}
	}
}
