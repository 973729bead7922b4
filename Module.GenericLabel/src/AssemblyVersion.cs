using System.Reflection;

[assembly: AssemblyVersion("1.2.1.0")]
