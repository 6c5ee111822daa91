// Stand-in for the host program's API (CamBam, CamBam.Util): only what the plug-in calls, not the host.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CamBam
{
	public class CamBamConfig
	{
		public static CamBamConfig Defaults = new CamBamConfig();
		public bool SnapToPoints;
		public Color SelectColor = Color.Red;
	}

	public static class ThisApplication
	{
		public static Form TopWindow;

		public static void AddLogMessage(string text)
		{
			Console.WriteLine(text);
		}
	}
}

namespace CamBam.Util
{
	public static class TextTranslation
	{
		// The stand-in has English only.
		public static string Translate(string text)
		{
			return text;
		}
	}
}
