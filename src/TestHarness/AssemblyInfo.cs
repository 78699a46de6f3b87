using System;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Policy;

using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Brimeto.SCS900.TestHarness")]
[assembly: AssemblyDescription("Brimeto GCSX Test Automation Test Harness")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyProduct("Brimeto.SCS900.TestHarness")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		
// The assembly version has following format :
//
// Major.Minor.Build.Revision

[assembly: AssemblyVersion("3.72.18100.77")]


[ComVisible(true)]
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
internal sealed class OptionFlagAttribute : Attribute
{
	private bool enabled;
	private bool allowOverride;

	public OptionFlagAttribute(bool enabled)
	{
		this.enabled = enabled;
		allowOverride = true;
	}

	public bool Enabled
	{
		get { return enabled; }
	}

	public bool AllowOverride
	{
		get { return allowOverride; }
		set { allowOverride = value; }
	}
}
