// Plays the SCS900 host's part: a main form with the test harness started beside it
using System;
using System.Windows.Forms;

using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.TestHarness;
using Brimeto.SCS900.UI;

/// <summary>
/// Stands in for the host: the harness is initialized against the main form before the message loop
/// starts, so the first Activated event already reaches a client.
/// </summary>
static class Program
{
	[STAThread]
	static void Main()
	{
		GCMainForm mainForm = new GCMainForm();
		GCTestHarnessManager harness = new GCTestHarnessManager();

		// TestClient.xml in the project folder enables the KDT test client
		AllSiteSettings.ProjectPath = AppDomain.CurrentDomain.BaseDirectory;
		// ProjectPath must be set before this call, because Initialize reads it to find
		// TestClient.xml.
		harness.Initialize(mainForm, new GCApplication(mainForm, "English", "Deutsch"));

		mainForm.Activated += delegate { harness.SendEventMainFormActivated(mainForm); };
		// The harness's Dispose returns a bool and the class is not IDisposable, so it is called
		// here rather than through a using block.
		mainForm.FormClosed += delegate { harness.Dispose(); };
		Application.Run(mainForm);
	}
}
