using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("RNow")]
[assembly: AssemblyProduct("RNow")]
[assembly: AssemblyCopyright("Copyright (c) 2024 the RNow developers")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
