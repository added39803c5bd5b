/*
 * Builds a default display name from a builder type, e.g. Cube gives "Cube Brush".
 */
using System;

namespace wgModule.wgBSP
{
    public static class BSPCommon
    {
        public static string DefaultName(BuilderType type)
        {
            return Enum.GetName(typeof(BuilderType), type) + " Brush";
        }
    }
}
