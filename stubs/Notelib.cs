// Stand-in for Notelib, the SCS900 host's base library: bitmaps, locations, units, paths and keyboard input
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brimeto.Notelib
{
	public class NLSmartBitmap
	{
		public Bitmap InternalImage { get; set; }
	}

	public class NLLocation
	{
		public readonly double X, Y, Z;

		public NLLocation(double x, double y, double z) { X = x; Y = y; Z = z; }
	}

	public static class NLMiscFunctions
	{
		// The running program's folder
		public static string ApplicationPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
	}

	// Keys to the focused window
	public static class NLWinAPI
	{
		public static void SendKeyboardInput(Keys key)
		{
			string name = key == Keys.Back ? "BACKSPACE" : key == Keys.Return ? "ENTER" : key == Keys.Escape ? "ESC" : key == Keys.PageDown ? "PGDN" : key == Keys.PageUp ? "PGUP" : key.ToString().ToUpper();
			SendKeys.SendWait(key >= Keys.D0 && key <= Keys.Z ? ((char)key).ToString().ToLower() : "{" + name + "}");
		}

		public static void SendKeyboardAsciiString(string keys) { SendKeys.SendWait(keys); }
	}
}

namespace Brimeto.Notelib.Units
{
	public enum SurveyUnits { Meters, InternationalFeet, USSurveyFeet }

	public static class NLConvert
	{
		private static readonly double[] metersPerUnit = { 1, 0.3048, 1200.0 / 3937 };

		public static void UserUnitsToMeters(SurveyUnits units, ref double x, ref double y, ref double z)
		{
			double factor = metersPerUnit[(int)units];
			x *= factor;
			y *= factor;
			z *= factor;
		}
	}
}
