// Stand-in for the SCS900 KDT test client: <On AppEvent="X" ClientEvent="Y"/> raises client event Y on app event X
using System;
using System.IO;
using System.Xml;

using Brimeto.SCS900.TestHarness;
using Brimeto.SCS900.Testing.API;

namespace Brimeto.SCS900.KDT.TestClient
{
	public class SCS900TestClient : ITestClient
	{
		private XmlElement root;

		public event OnClientEventHandler OnClientEvent;

		public string TestOutputFolder { get; private set; }

		// A client when the file enables one, else null
		public static SCS900TestClient CreateIfEnabled(string xmlFileName)
		{
			if (!File.Exists(xmlFileName))
			{
				return null;
			}
			XmlDocument document = new XmlDocument();
			document.Load(xmlFileName);
			if (document.DocumentElement.GetAttribute("Enabled") != "true")
			{
				return null;
			}
			SCS900TestClient client = new SCS900TestClient();
			client.root = document.DocumentElement;
			client.TestOutputFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(xmlFileName)), client.root.GetAttribute("TestOutputFolder"));
			return client;
		}

		public void Initialize(ITestHarness harness) { }

		public void OnAppEvent(string eventName, object[] args)
		{
			Console.WriteLine(eventName);
			foreach (XmlElement on in root.SelectNodes("On[@AppEvent='" + eventName + "']"))
			{
				OnClientEvent(on.GetAttribute("ClientEvent"));
			}
		}

		public void Dispose() { }
	}
}
