using System;
using System.Collections.Generic;
using System.IO;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.TestHarness;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The test client that the harness loads from libtprq.dll, a copy of this assembly
public class RecordingClient : ITestClient
{
	public static ITestHarness Harness;
	public static List<(string, object)> Events = new List<(string, object)>();

	public event OnClientEventHandler OnClientEvent;
	public string TestOutputFolder { get { return null; } }

	public void Initialize(ITestHarness harness) { Harness = harness; }
	public void OnAppEvent(string eventName, object[] args) { Events.Add((eventName, args[0])); }
	public void Dispose() { Events.Add(("Dispose", null)); }
}

public class HarnessTests : IDisposable
{
	private GCMainForm mainForm = new GCMainForm();
	private GCApplication application;
	private GCTestHarnessManager harness = new GCTestHarnessManager();

	// The host starts the harness, with libtprq.dll beside the program
	public HarnessTests()
	{
		NLMiscFunctions.ApplicationPath = NewFolder();
		File.Copy(typeof(RecordingClient).Assembly.Location, Path.Combine(NLMiscFunctions.ApplicationPath, "libtprq.dll"));
		AllSiteSettings.ProjectPath = null;
		RecordingClient.Events.Clear();
		application = new GCApplication(mainForm, "English", "Deutsch");
		harness.Initialize(mainForm, application);
	}

	public void Dispose() { mainForm.Dispose(); }

	private static string NewFolder() { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName; }

	[Fact]
	public void StartsKeywordClientFromTestClientXml()
	{
		NLMiscFunctions.ApplicationPath = AllSiteSettings.ProjectPath = NewFolder();
		string xmlFileName = Path.Combine(AllSiteSettings.ProjectPath, "TestClient.xml");
		string screenFileName = Path.Combine(AllSiteSettings.ProjectPath, "Out", "TestAppScreen.png");
		foreach (string enabled in new[] { "false", "true" })
		{
			File.WriteAllText(xmlFileName, "<TestClient Enabled=\"" + enabled + "\" TestOutputFolder=\"Out\"><On AppEvent=\"OnPopup\" ClientEvent=\"TakeScreenShot\"/></TestClient>");
			Assert.True(harness.Initialize(mainForm, application));
			harness.SendEventPopupDisplayed("Saved");
			Assert.Equal(enabled == "true", File.Exists(screenFileName));
		}
		Assert.Empty(RecordingClient.Events);
	}
}
