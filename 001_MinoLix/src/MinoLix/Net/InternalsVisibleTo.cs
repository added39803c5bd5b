using System.Runtime.CompilerServices;

// The tests drive the internal request classes (CheckVersion, GuidGetter, LoginOutRequest…).
[assembly: InternalsVisibleTo("MinoLix.Tests")]
