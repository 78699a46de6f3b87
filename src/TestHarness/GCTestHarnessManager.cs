using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.KDT.TestClient;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.UI;

// use TestHarness for GetAppOptionFlag & SetAppOptionFlag (SCS901-2622)
namespace Brimeto.SCS900.TestHarness
{
	/// <summary>
	/// Connects the host to at most one test client. libtprq.dll in the program folder wins;
	/// otherwise an enabled TestClient.xml in the project folder starts the KDT client. App events
	/// go to that client, and it drives keys, screenshots, languages, reports and positions.
	/// </summary>
	public class GCTestHarnessManager : ITestHarness
	{
		#region PUBLIC PROPERTIES

		// ----- PROPERTIES -------------------------------------------------------

		internal ITestClient TestClient { get; private set; }

		internal IGCMainForm MainForm { get; private set; }

		internal ILanguageController LanguageController { get; private set; }

		/// <summary>
		/// Set only by Initialize. Until then every member that reads Application or
		/// LanguageController throws NullReferenceException.
		/// </summary>
		internal IApplication Application { get; private set; }

		public event OnClientEventHandler OnClientEvent;

		public GCTestHarnessManager()
		{
		}

		// TheAppOption state flag (SCS901-2622) for KDT app option access.
		public bool GetAppOptionFlag(string name, bool refreshCache) { return Application.GetOptionFlag(name, refreshCache); }
		
		// TheAppOption state flag (SCS901-2622) for KDT app option access.
		public void SetAppOptionFlag(string name, bool isSet) { Application.SetOptionFlag(name, isSet); }

		// TheAppOption state flag (SCS901-2622) for KDT app option access.
		// Copy of GCForm.MissingValueConstant for open test harness API (use w/ GetAppOptionFlag() ONLY).
		public double MissingValueConstant { get { return -9.99E+27; } }

		#endregion

		#region PRIVATE FUNCTIONS

		// ----- PRIVATE FUNCTIONS ------------------------------------------------------

		private void OnTestClientEvent(String eventName, params Object[] args)
		{
			// Only this client event name is acted on; any other name is ignored.
			if (eventName == "TakeScreenShot")
			{
				NLSmartBitmap snapshot = null;
				TakeScreenshot(ref snapshot);

				// make sure output dir exists
				String testDir = TestClient.TestOutputFolder;
				if (!Directory.Exists(testDir))
				{
					Directory.CreateDirectory(testDir);
				}
				// The file name is fixed, so each screenshot overwrites the previous one.
				String testFileName = Path.Combine(testDir, "TestAppScreen.png");

				snapshot.InternalImage.Save(testFileName, System.Drawing.Imaging.ImageFormat.Png);
			}
		}
		
		// find the entry point class in an assembly
		private Type FindTestAssemblyEntryPoint(Assembly testAssembly)
		{
			// GetTypes throws ReflectionTypeLoadException when a type cannot load;
			// LoadTestClient's catch turns that into a message and false.
			Type[] allTypesInTestAssembly = testAssembly.GetTypes();
			
			for (int i = 0; i < allTypesInTestAssembly.Length; ++i)
			{
				Type type = allTypesInTestAssembly[i];
				
				// assume ITestClient implementations are to be instantiated
				if (type.IsPublic && !type.IsAbstract)
				{
					Type[] testImplInterfaces = type.GetInterfaces();
					
					// if we get a match then we know we definitely have the test
					// assembly entry point, and we're done
					for (int j = 0; j < testImplInterfaces.Length; ++j)
					{
						// Compares by full type name, not Type identity, so the interface still
						// matches when it comes from another loaded copy of its assembly. The
						// first public concrete type in GetTypes order wins.
						if (testImplInterfaces[j].ToString() == "Brimeto.SCS900.TestHarness.ITestClient")
						{
							return type;
						}
					}
				}
			}
			return null;
		}
		#endregion

		#region IMPLEMENTATION: ITestHarness

		// ----- ITestHarness implementation interface through delegated methods ----

		// Established for TPL opening of test harness connections.
		public bool LoadTestClient(String clientDllName)
		{
			try
			{
				// A missing or unloadable file throws here and ends in the catch below.
				Assembly testAssembly = Assembly.LoadFrom(clientDllName);
        
				Type testAssemblyEntryPoint = FindTestAssemblyEntryPoint(testAssembly);
        
				if (testAssemblyEntryPoint == null)
				{
					MessageBox.Show("Test harness DLL does not contain any entry point implementing ITestClient");
					return false;
				}

				// Needs a public parameterless constructor; otherwise CreateInstance throws and
				// the catch reports it.
				ITestClient client = (ITestClient)Activator.CreateInstance(testAssemblyEntryPoint);
				
				client.Initialize(this);
				
				// Assigned only after the client's Initialize returns, so a client that throws
				// there is not kept. No OnClientEvent handler is attached on this path.
				TestClient = client;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
			return true;
		}

		// Set the singleton instance of the test client for program wide use.
		public bool Initialize(IGCMainForm mainForm, IApplication application)
		{
			MainForm = mainForm;
			LanguageController = application.LanguageController;
			Application = application;

			//test harness clients might be DLLs in the software package directory
			String clientDllName = Path.Combine(NLMiscFunctions.ApplicationPath, "libtprq.dll");
			// When the DLL is present, TestClient.xml is never read and the result is
			// LoadTestClient's.
			if (File.Exists(clientDllName))
			{
				return LoadTestClient(clientDllName);
			}
			
			if (AllSiteSettings.ProjectPath != null)
			{
				TestClient = SCS900TestClient.CreateIfEnabled(Path.Combine(AllSiteSettings.ProjectPath, "TestClient.xml"));
				if (TestClient != null)
				{
					// Subscribed before Initialize below, so events the client raises during
					// Initialize are handled.
					TestClient.OnClientEvent += OnTestClientEvent;
				}
			}
			if (TestClient != null)
			{
				// Only reached by the KDT path; the DLL path already called Initialize in
				// LoadTestClient, hence the early return above.
				TestClient.Initialize(this);
			}
			
			return true;
		}

		// Event for testing entry for something to be displayed on screen.
		public void SendEventDialogDisplayed(ITestDialog dialog)				{ SendEventToClient("OnDialogDisplayed", dialog); }
		public void SendEventDialogClosed(ITestDialog dialog)					{ SendEventToClient("OnDialogClosed", dialog); }
		public void SendEventMainFormActivated(ITestDialog mapDialog)			{ SendEventToClient("OnMainFormActivated", mapDialog); }
		public void SendEventMenuDisplayed(ITestMenu testMenu)					{ SendEventToClient("OnMenuDisplayed", testMenu); }
		public void SendEventPopupDisplayed(String text)						{ SendEventToClient("OnPopup", text); }

		// Event for testing entry for something to be displayed on screen.
		private void SendEventToClient(String eventName, params Object[] eventArgs)
		{
			// Events sent before a client exists, or after Dispose, are dropped.
			if (TestClient == null)
			{
				return;
			}
			// An event occurs and is dispatched directly to the client for processing
			// based on the event name given.
			TestClient.OnAppEvent(eventName, eventArgs);
		}

		// Close and unload the test interface client
		public bool Dispose()
		{
			// A second call finds TestClient null and does nothing. It always returns true.
			if (TestClient != null)
			{
				TestClient.Dispose();
				TestClient = null;
			}
			return true;
		}

		// Simulate a key press
		void ITestHarness.PressKey(Keys key)
		{
			// Explicit implementation: reachable only through an ITestHarness reference.
			NLWinAPI.SendKeyboardInput(key);
		}

		// Simulate typing of a string
		void ITestHarness.PressAsciiKeys(string keys)
		{
			NLWinAPI.SendKeyboardAsciiString(keys);
		}

		// Capture the application screen
		public bool TakeScreenshot(ref NLSmartBitmap bitmapBuffer)
		{
			// False when the factory fails or leaves the buffer null.
			if (!Application.UIFactory.TakeSnapshot(ref bitmapBuffer))
			{
				return false;
			}
			return bitmapBuffer != null;
		}

		Form ITestHarness.AppMainForm
		{
			// Throws InvalidCastException if the main form does not implement IGCForm.
			get { return ((IGCForm)MainForm).WinForm; }
		}

		// The popup on top if there is one, otherwise the active form
		ITestDialog ITestHarness.ActiveDialog
		{
			get
			{
				if (Application.UIFactory.ActivePopupForm != null)
				{
					return Application.UIFactory.ActivePopupForm;
				}
				return Application.UIFactory.GetActiveForm();
			}
		}

		public ITestLanguage[] SupportedLanguages
		{
			// ToArray copies, so callers cannot change the controller's list.
			get { return LanguageController.DisplayLanguages.ToArray(); }
		}

		public ITestLanguage GetSupportedLanguage(string languageName)
		{
			return LanguageController.GetLanguageFromName(languageName);
		}

		public bool SwitchToLanguage(ITestLanguage language)
		{
			// Null gives false and leaves the active language unchanged.
			if (language == null)
			{
				return false;
			}
			// Throws InvalidCastException for an ITestLanguage that is not an
			// IApplicationLanguage.
			LanguageController.SwitchLanguage((IApplicationLanguage)language, true);
			return true;
		}

		public ITestLanguage CurrentLanguage
		{
			get { return LanguageController.ActiveDisplayLanguage; }
		}

		// Write the displayed strings report to an XML writer
		public bool SaveReport(XmlWriter xmlWriter, ITestDisplayedStringsReport report)
		{
			try
			{
				// Exceptions from the report or the writer become a message box and false.
				report.ToXmlElement(xmlWriter, "Report");
				xmlWriter.Flush();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error saving report: " + ex.Message);
				return false;
			}
			return true;
		}

		// Append the displayed strings report to an XML file
		public bool SaveReport(string xmlFileName, ITestDisplayedStringsReport report)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// The file is opened for append with no declaration, so two saves leave
			// "<Report>…</Report><Report>…</Report>", a fragment with no single root.
			settings.OmitXmlDeclaration = true;
			using (StreamWriter streamWriter = new StreamWriter(xmlFileName, true, Encoding.UTF8))
			{
				using (XmlWriter xmlWriter = XmlWriter.Create(streamWriter, settings))
				{
					// Only errors inside the writer overload are caught; a bad path throws out of
					// the StreamWriter constructor.
					return SaveReport(xmlWriter, report);
				}
			}
		}

		// Feed a simulated position (in user units) to the fake GPS or manual instrument
		public bool SetLocation(double x, double y, double z)
		{
			// Returns false with nothing changed unless a fake GPS or a manual instrument is
			// present. When both are present, the fake GPS gets the position.
			if (!GPSInterface.TheReceivers.IsFakeGPS && !InstrumentsInterface.TheInstruments.IsManualConnection())
			{
				return false;
			}

			SurveyUnits units = (SurveyUnits)OpenWOWorkflowArgs.SurveyUnit.IntValue;
			// For example, 30 international feet × 0.3048 = 9.144 m.
			NLConvert.UserUnitsToMeters(units, ref x, ref y, ref z);
			NLLocation location = new NLLocation(x, y, z);

			if (GPSInterface.TheReceivers.IsFakeGPS)
			{
				GPSInterface.TheReceivers.UpdateMouseClickedPosition(location);
			}
			else
			{
				InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition(location);
			}
			return true;
		}
		#endregion

	}
}
