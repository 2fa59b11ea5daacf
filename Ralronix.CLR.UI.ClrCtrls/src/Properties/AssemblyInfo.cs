using System.Runtime.CompilerServices;

// The forms and controls of this assembly are internal: the laser radar program opens them, and
// the tests construct them.
[assembly: InternalsVisibleTo("ClrSoftware")]
[assembly: InternalsVisibleTo("Ralronix.Tests")]
