using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("TalvaNia.Android")]

[assembly: AssemblyCompany("Example Software")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyVersion("1.0.0.0")]

#if DEBUG
[assembly: AssemblyConfiguration("Debug")]
#else
[assembly: AssemblyConfiguration("Release")]
#endif

[assembly: NeutralResourcesLanguage("it-IT")]

[assembly: ComVisible(false)]
