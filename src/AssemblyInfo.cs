using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle("TeldaLin")]
[assembly: AssemblyDescription("TortaTia Upload Manager for Silverlight applications.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("TortaTia")]
[assembly: AssemblyProduct("TeldaLin")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]
[assembly: CLSCompliant(false)]

[assembly: SuppressIldasmAttribute()]
