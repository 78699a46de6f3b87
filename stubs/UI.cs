// Stand-in for the SCS900 UI library: the host's main form and its UI factory
using System.Drawing;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Testing.API;

namespace Brimeto.SCS900.UI
{
	public interface IGCMainForm { }

	public interface IGCForm
	{
		Form WinForm { get; }
	}

	public interface IUIFactory
	{
		bool TakeSnapshot(ref NLSmartBitmap bitmap);
		ITestDialog ActivePopupForm { get; }
		ITestDialog GetActiveForm();
	}

	public class GCMainForm : Form, IGCMainForm, IGCForm, ITestDialog
	{
		public Form WinForm { get { return this; } }
	}

	public class UIFactory : IUIFactory
	{
		private GCMainForm mainForm;

		public UIFactory(GCMainForm mainForm) { this.mainForm = mainForm; }

		// Set by the host while a popup is on top
		public ITestDialog ActivePopupForm { get; set; }

		public ITestDialog GetActiveForm() { return mainForm; }

		// Draw the main form into a new bitmap of its size
		public bool TakeSnapshot(ref NLSmartBitmap bitmap)
		{
			bitmap = new NLSmartBitmap { InternalImage = new Bitmap(mainForm.Width, mainForm.Height) };
			mainForm.DrawToBitmap(bitmap.InternalImage, new Rectangle(Point.Empty, mainForm.Size));
			return true;
		}
	}
}
