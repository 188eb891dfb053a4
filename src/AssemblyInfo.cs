using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Project Name")]
[assembly: AssemblyDescription("Project Description")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("488f2f25-eeda-48aa-b8aa-1fd20eb5bf16")]

// Version information for an assembly consists of the following four values:
[assembly: AssemblyVersion("1.3.2022.1114")]
[assembly: AssemblyInformationalVersion("1.3.2022.1114")]
[assembly: AssemblyCopyright("Copyright: Example Vendor, 2008-2011")]
[assembly: AssemblyCompany("Example Vendor")]
