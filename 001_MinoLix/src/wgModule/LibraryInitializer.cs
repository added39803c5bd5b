/*
 * Base for per-module wrappers over the shared native library: Init and UnInit pass the subclass's
 * InitModule and UnInitModule hooks to DynamicLoader, and Instance lazily makes one shared object
 * per concrete type.
 */
using System;

namespace wgModule
{
    public abstract class LibraryInitializer<T> where T : new()
    {
        public void Init()
        {
            DynamicLoader.Start(InitModule);
        }

        public void UnInit()
        {
            DynamicLoader.OnDestroy(UnInitModule);
        }

        protected D GetDelegate<D>(string functionName) where D : class
        {
            return DynamicLoader.GetDelegate<D>(functionName);
        }

        public abstract void InitModule();

        public abstract void UnInitModule();

        /// <summary>
        /// Each closed type T gets its own static slot.
        /// </summary>
        private static T sInst;

        public static T Instance()
        {
            if (sInst == null)
            {
                sInst = Activator.CreateInstance<T>();
            }

            return sInst;
        }

        protected LibraryInitializer() { }
    }
}
