using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Obratec.Resources;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Core Interface Static Support Class Library")]
[assembly: AssemblyDescription("The Core-Interface assembly is a static class library which provides support for various RTC interface components.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Systems, Inc.")]
[assembly: AssemblyProduct("VPLCore Component")]
[assembly: AssemblyCopyright("Copyright ¿ Example Systems, Inc. 2006-2016.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("1917af37-d8c1-4db2-99ef-50b344e9c520")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

[assembly: Obratec_ResourceCreationAttribute("MiraTro")]
