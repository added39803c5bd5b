// Namespaces of the light groups that MainGameLoop names only in `using` lines; they hold nothing
// any file uses, so each gets an empty declaration and those lines compile. No type is named
// LightGroup, so these hide nothing (Lights2DOperation.LightGroup is a property, found as a member).
namespace MinoLix.LightGroup { }
namespace MinoLix.Game.LightGroup { }
