// Stand-in for the SCS900 testing API: the contract between the host, the harness and a test client
using System;
using System.Windows.Forms;
using System.Xml;

using Brimeto.Notelib;
using Brimeto.SCS900.Testing.API;

namespace Brimeto.SCS900.Testing.API
{
	public delegate void OnClientEventHandler(String eventName, params Object[] args);

	public interface ITestDialog { }

	public interface ITestMenu { }

	public interface ITestLanguage
	{
		string Name { get; }
	}

	public interface ITestDisplayedStringsReport
	{
		void ToXmlElement(XmlWriter xmlWriter, string elementName);
	}

	public interface ITestHarness
	{
		event OnClientEventHandler OnClientEvent;
		bool GetAppOptionFlag(string name, bool refreshCache);
		void SetAppOptionFlag(string name, bool isSet);
		double MissingValueConstant { get; }
		bool LoadTestClient(String clientDllName);
		void PressKey(Keys key);
		void PressAsciiKeys(string keys);
		bool TakeScreenshot(ref NLSmartBitmap bitmapBuffer);
		Form AppMainForm { get; }
		ITestDialog ActiveDialog { get; }
		ITestLanguage[] SupportedLanguages { get; }
		ITestLanguage GetSupportedLanguage(string languageName);
		bool SwitchToLanguage(ITestLanguage language);
		ITestLanguage CurrentLanguage { get; }
		bool SaveReport(XmlWriter xmlWriter, ITestDisplayedStringsReport report);
		bool SaveReport(string xmlFileName, ITestDisplayedStringsReport report);
		bool SetLocation(double x, double y, double z);
	}
}

namespace Brimeto.SCS900.TestHarness
{
	public interface ITestClient
	{
		event OnClientEventHandler OnClientEvent;
		string TestOutputFolder { get; }
		void Initialize(ITestHarness harness);
		void OnAppEvent(string eventName, object[] args);
		void Dispose();
	}
}
