/*
 * Drives GCTestHarnessManager the way the host does, with RecordingClient as the client DLL it
 * loads and records into. Each test gets a new class instance, form and harness (xUnit's rule).
 * The constructor makes a fresh temporary application folder holding a copy of this assembly named
 * libtprq.dll, then initializes the harness. Events, Harness, the driver singletons, SurveyUnit
 * and ProjectPath are static and shared by every test, so the assembly turns off parallel runs and
 * the constructor resets the list and the path. Calls expected to fail and show a MessageBox go
 * through CloseMessageBox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.TestHarness;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The test client that the harness loads from libtprq.dll, a copy of this assembly
public class RecordingClient : ITestClient
{
	/// <summary>
	/// Static, so tests can reach what the harness passed to the client instance it created itself.
	/// </summary>
	public static ITestHarness Harness;
	/// <summary>
	/// Tests compare the whole list, so both the order and the count of entries matter.
	/// </summary>
	public static List<(string, object)> Events = new List<(string, object)>();

	public event OnClientEventHandler OnClientEvent;
	public string TestOutputFolder { get { return null; } }

	public void Initialize(ITestHarness harness) { Harness = harness; }
	/// <summary>
	/// Keeps only the first argument, so every forwarded event must carry at least one.
	/// </summary>
	public void OnAppEvent(string eventName, object[] args) { Events.Add((eventName, args[0])); }
	public void Dispose() { Events.Add(("Dispose", null)); }
}

/// <summary>
/// Empty; used only as an object whose identity must come back unchanged in OnMenuDisplayed.
/// </summary>
public class TestMenu : ITestMenu { }

public class TestReport : ITestDisplayedStringsReport
{
	/// <summary>
	/// Writes &lt;Report&gt;Saved&lt;/Report&gt; when elementName is "Report", which is what
	/// SavesDisplayedStringsReport expects.
	/// </summary>
	public void ToXmlElement(XmlWriter xmlWriter, string elementName) { xmlWriter.WriteElementString(elementName, "Saved"); }
}

public class HarnessTests : IDisposable
{
	private GCMainForm mainForm = new GCMainForm();
	private GCApplication application;
	private GCTestHarnessManager harness = new GCTestHarnessManager();

	// The host starts the harness, with libtprq.dll beside the program
	public HarnessTests()
	{
		// A new folder each time, because File.Copy without overwrite throws when libtprq.dll
		// already exists.
		NLMiscFunctions.ApplicationPath = NewFolder();
		File.Copy(typeof(RecordingClient).Assembly.Location, Path.Combine(NLMiscFunctions.ApplicationPath, "libtprq.dll"));
		// A previous test may have left it pointing at a folder with a TestClient.xml.
		AllSiteSettings.ProjectPath = null;
		RecordingClient.Events.Clear();
		application = new GCApplication(mainForm, "English", "Deutsch");
		harness.Initialize(mainForm, application);
	}

	public void Dispose() { mainForm.Dispose(); }

	/// <summary>
	/// GetRandomFileName makes each call a new empty folder; the folders are not deleted.
	/// </summary>
	private static string NewFolder() { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName; }

	// The call, with the MessageBox it shows closed
	private static bool CloseMessageBox(Func<bool> call)
	{
		using (Timer timer = new Timer { Interval = 500 })
		{
			timer.Tick += delegate { Application.OpenForms[Application.OpenForms.Count - 1].Close(); };
			timer.Start();
			// The using block disposes the timer once the call returns, so it cannot tick during a
			// later test.
			return call();
		}
	}

	[Fact]
	public void StartsKeywordClientFromTestClientXml()
	{
		// The new application folder has no libtprq.dll, and the test expects re-initializing to
		// replace the DLL client, so no event reaches RecordingClient.
		NLMiscFunctions.ApplicationPath = AllSiteSettings.ProjectPath = NewFolder();
		string xmlFileName = Path.Combine(AllSiteSettings.ProjectPath, "TestClient.xml");
		string screenFileName = Path.Combine(AllSiteSettings.ProjectPath, "Out", "TestAppScreen.png");
		// "false" must come first: once the "true" pass writes Out/TestAppScreen.png, the file
		// would already exist for a later "false" check.
		foreach (string enabled in new[] { "false", "true" })
		{
			File.WriteAllText(xmlFileName, "<TestClient Enabled=\"" + enabled + "\" TestOutputFolder=\"Out\"><On AppEvent=\"OnPopup\" ClientEvent=\"TakeScreenShot\"/></TestClient>");
			Assert.True(harness.Initialize(mainForm, application));
			harness.SendEventPopupDisplayed("Saved");
			Assert.Equal(enabled == "true", File.Exists(screenFileName));
		}
		Assert.Empty(RecordingClient.Events);
	}

	[Fact]
	public void LoadsTestClientDll()
	{
		// Set by the constructor's Initialize, which loaded libtprq.dll.
		Assert.Same(harness, RecordingClient.Harness);
		// The xUnit assembly holds no ITestClient, and the second path names a file that does not
		// exist; both must fail.
		Assert.False(CloseMessageBox(() => harness.LoadTestClient(typeof(Assert).Assembly.Location)));
		Assert.False(CloseMessageBox(() => harness.LoadTestClient(Path.Combine(NewFolder(), "libtprq.dll"))));
	}

	[Fact]
	public void ForwardsEventsToClient()
	{
		TestMenu menu = new TestMenu();
		harness.SendEventDialogDisplayed(mainForm);
		harness.SendEventDialogClosed(mainForm);
		harness.SendEventMainFormActivated(mainForm);
		harness.SendEventMenuDisplayed(menu);
		harness.SendEventPopupDisplayed("Saved");
		// Each event is named with an "On" prefix and passes its argument through unchanged, in
		// call order.
		Assert.Equal(new List<(string, object)> { ("OnDialogDisplayed", mainForm), ("OnDialogClosed", mainForm), ("OnMainFormActivated", mainForm), ("OnMenuDisplayed", menu), ("OnPopup", "Saved") }, RecordingClient.Events);
	}

	[Fact]
	public void TakesScreenshotOfMainForm()
	{
		NLSmartBitmap snapshot = null;
		Assert.True(harness.TakeScreenshot(ref snapshot));
		Assert.Equal(mainForm.Size, snapshot.InternalImage.Size);
	}

	[Fact]
	public void PressesKeysInFocusedWindow()
	{
		TextBox textBox = new TextBox();
		mainForm.Controls.Add(textBox);
		// Keys go to the focused window, so the form must be shown and the box focused; "abc" then
		// Backspace leaves "ab".
		mainForm.Show();
		textBox.Focus();
		((ITestHarness)harness).PressAsciiKeys("abc");
		((ITestHarness)harness).PressKey(Keys.Back);
		Assert.Equal("ab", textBox.Text);
	}

	[Fact]
	public void GivesMainFormAndActiveDialog()
	{
		ITestHarness testHarness = harness;
		Assert.Same(mainForm, testHarness.AppMainForm);
		Assert.Same(mainForm, testHarness.ActiveDialog);
		using (GCMainForm popup = new GCMainForm())
		{
			((UIFactory)application.UIFactory).ActivePopupForm = popup;
			Assert.Same(popup, testHarness.ActiveDialog);
		}
	}

	[Fact]
	public void SwitchesLanguages()
	{
		Assert.Equal(new[] { "English", "Deutsch" }, harness.SupportedLanguages.Select(language => language.Name));
		ITestLanguage deutsch = harness.GetSupportedLanguage("Deutsch");
		Assert.True(harness.SwitchToLanguage(deutsch));
		Assert.Same(deutsch, harness.CurrentLanguage);
		// GCApplication's lookup gives null for an unknown name; switching to it must fail and
		// keep Deutsch.
		Assert.False(harness.SwitchToLanguage(harness.GetSupportedLanguage("Klingon")));
		Assert.Same(deutsch, harness.CurrentLanguage);
	}

	[Fact]
	public void SavesDisplayedStringsReport()
	{
		string xmlFileName = Path.Combine(NewFolder(), "Report.xml");
		Assert.True(harness.SaveReport(xmlFileName, new TestReport()));
		Assert.True(harness.SaveReport(xmlFileName, new TestReport()));
		// The second save appends to the first, with no declaration or root element.
		Assert.Equal("<Report>Saved</Report><Report>Saved</Report>", File.ReadAllText(xmlFileName));
		XmlWriter xmlWriter = XmlWriter.Create(xmlFileName + ".2");
		xmlWriter.Close();
		// The writer is already closed, so writing the report fails.
		Assert.False(CloseMessageBox(() => harness.SaveReport(xmlWriter, new TestReport())));
	}

	[Fact]
	public void FeedsSimulatedPosition()
	{
		// Neither a fake GPS nor a manual instrument connection is set, so there is nothing to
		// update.
		Assert.False(harness.SetLocation(10, 20, 30));
		GPSInterface.TheReceivers.IsFakeGPS = true;
		OpenWOWorkflowArgs.SurveyUnit.IntValue = (int)SurveyUnits.InternationalFeet;
		Assert.True(harness.SetLocation(10, 20, 30));
		// 30 international feet times 0.3048 gives 9.144 metres, compared to 9 decimal places.
		Assert.Equal(9.144, GPSInterface.TheReceivers.Position.Z, 9);
		GPSInterface.TheReceivers.IsFakeGPS = false;
		InstrumentsInterface.TheInstruments.ManualConnection = true;
		OpenWOWorkflowArgs.SurveyUnit.IntValue = (int)SurveyUnits.Meters;
		Assert.True(harness.SetLocation(10, 20, 30));
		Assert.Equal(30, InstrumentsInterface.TheInstruments.Position.Z);
		// Resets the static singleton for later tests, but only when every assertion above has
		// passed.
		InstrumentsInterface.TheInstruments.ManualConnection = false;
	}

	[Fact]
	public void SetsAppOptionFlags()
	{
		Assert.False(harness.GetAppOptionFlag("Metric", false));
		harness.SetAppOptionFlag("Metric", true);
		Assert.True(harness.GetAppOptionFlag("Metric", true));
	}

	[Fact]
	public void DisposesClient()
	{
		// After Dispose no event is forwarded, so the client records only its own Dispose.
		Assert.True(harness.Dispose());
		harness.SendEventPopupDisplayed("Saved");
		Assert.Equal(new List<(string, object)> { ("Dispose", null) }, RecordingClient.Events);
	}
}
