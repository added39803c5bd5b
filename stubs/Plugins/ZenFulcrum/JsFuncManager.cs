// Stand-in for the embedded browser plug-in's table of global page functions
// (ZenFulcrum.EmbeddedBrowser.JsFuncManager): a function added here can be called by the page of
// any browser, and is told which browser called (see Browser.FireFunction).
using System.Collections.Generic;

namespace ZenFulcrum.EmbeddedBrowser
{
    public static class JsFuncManager
    {
        private static readonly Dictionary<string, Browser.GlobalSubJsCallback> s_mapFunctions = new Dictionary<string, Browser.GlobalSubJsCallback>();

        /// <summary>
        /// Makes a function callable from every page under that name; a second one under the same
        /// name replaces the first.
        /// </summary>
        public static void AddGlobalSubFunction(string name, Browser.GlobalSubJsCallback callback)
        {
            s_mapFunctions[name] = callback;
        }

        /// <summary>
        /// The global function of that name; null when none was added.
        /// </summary>
        public static Browser.GlobalSubJsCallback GetGlobalSubFunction(string name)
        {
            Browser.GlobalSubJsCallback callback;
            s_mapFunctions.TryGetValue(name, out callback);
            return callback;
        }
    }
}
