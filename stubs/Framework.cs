// Stand-in for the SCS900 framework: the host application, its languages and option flags, site settings and workflow args
using System.Collections.Generic;
using System.Linq;

using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Application
{
	public interface IApplicationLanguage : ITestLanguage { }

	public interface ILanguageController
	{
		List<IApplicationLanguage> DisplayLanguages { get; }
		IApplicationLanguage ActiveDisplayLanguage { get; }
		IApplicationLanguage GetLanguageFromName(string name);
		void SwitchLanguage(IApplicationLanguage language, bool refresh);
	}

	public interface IApplication
	{
		ILanguageController LanguageController { get; }
		IUIFactory UIFactory { get; }
		bool GetOptionFlag(string name, bool refreshCache);
		void SetOptionFlag(string name, bool isSet);
	}

	public class GCLanguage : IApplicationLanguage
	{
		public string Name { get; set; }
	}

	// The host application: one language per name, the first active
	public class GCApplication : IApplication, ILanguageController
	{
		private Dictionary<string, bool> optionFlags = new Dictionary<string, bool>();

		public GCApplication(GCMainForm mainForm, params string[] languageNames)
		{
			UIFactory = new UIFactory(mainForm);
			DisplayLanguages = languageNames.Select(name => (IApplicationLanguage)new GCLanguage { Name = name }).ToList();
			ActiveDisplayLanguage = DisplayLanguages[0];
		}

		public ILanguageController LanguageController { get { return this; } }
		public IUIFactory UIFactory { get; private set; }
		public List<IApplicationLanguage> DisplayLanguages { get; private set; }
		public IApplicationLanguage ActiveDisplayLanguage { get; private set; }

		public IApplicationLanguage GetLanguageFromName(string name) { return DisplayLanguages.Find(language => language.Name == name); }
		public void SwitchLanguage(IApplicationLanguage language, bool refresh) { ActiveDisplayLanguage = language; }

		public bool GetOptionFlag(string name, bool refreshCache) { return optionFlags.ContainsKey(name) && optionFlags[name]; }
		public void SetOptionFlag(string name, bool isSet) { optionFlags[name] = isSet; }
	}
}

namespace Brimeto.SCS900.Framework.Settings
{
	public static class AllSiteSettings
	{
		public static string ProjectPath { get; set; }
	}
}

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
	public class IntWorkflowArg
	{
		public int IntValue { get; set; }
	}

	public static class OpenWOWorkflowArgs
	{
		// 0 = metres
		public static readonly IntWorkflowArg SurveyUnit = new IntWorkflowArg();
	}
}
