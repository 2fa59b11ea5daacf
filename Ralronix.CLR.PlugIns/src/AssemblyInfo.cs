using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("ExampleToolingBallPlugIn")]
[assembly: AssemblyDescription("Example ToolingBall Target PlugIn")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("VELNONOR Technologies, Inc.")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("Copyright © VELNONOR Technologies, Inc. 2008")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM.
[assembly: Guid("469d7e15-4507-44e5-98db-16b26c472c7e")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Revision
//      Build Number
//
[assembly: AssemblyVersion("1.1.12.658")]
[assembly: AssemblyFileVersion("1.1.12.658")]
