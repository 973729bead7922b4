// The test assembly reaches the internal HART frame and port-setting helpers.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CommDTM.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CommDTM.Windows.Tests")]
