/*
 * Loads one native plugin library on demand and shares it among callers by a reference count.
 * Start loads the library through the Windows loader on the first call and then runs the caller's
 * setup hook. OnDestroy runs the teardown hook and frees the library only when the last caller
 * leaves. GetDelegate turns exported functions into managed delegates, so it belongs between the
 * first Start and the last OnDestroy. The count and the handle are static and shared by every
 * user.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using IO = System.IO;

namespace wgModule
{
    public static class DynamicLoader
    {
        private static readonly string pluginPath = Application.dataPath + LIBRARY_PATH;
        /// <summary>
        /// Number of Start calls not yet matched by OnDestroy; e.g. two Starts then one OnDestroy
        /// leave 1, so the library stays loaded.
        /// </summary>
        private static int ReferenceCount { get; set; } = 0;
        private static IntPtr libraryHandle = IntPtr.Zero;

        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(string path);

        [DllImport("kernel32", EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress(IntPtr libraryHandle, string symbolName);

        [DllImport("kernel32", EntryPoint = "FreeLibrary")]
        private static extern bool FreeLibrary(IntPtr libraryHandle);

        private const string LIBRARY_PATH = "/Scripts/ThirdPart/HSExporter/Plugins/UnityInterfaces.dll";

        public static void Start(Action onLoad)
        {
            int referenceCount = ReferenceCount;
            ReferenceCount = referenceCount + 1;
            // Only the first caller loads the library and runs its hook; later callers just raise
            // the count, and their onLoad is not invoked.
            if (referenceCount == 0)
            {
                OpenLibrary();

                try
                {
                    onLoad?.Invoke();
                }
                catch (Exception ex)
                {
                    // Hook errors are logged, not rethrown, so the library stays loaded.
                    Debug.LogError("DynamicLoader.Start exception: " + ex.Message);
                }
            }
        }

        public static void OnDestroy(Action beforeUnload)
        {
            // An unmatched OnDestroy is ignored rather than driving the count below zero.
            if (ReferenceCount == 0)
            {
                return;
            }

            int referenceCount = ReferenceCount - 1;
            ReferenceCount = referenceCount;
            if (referenceCount == 0)
            {
                try
                {
                    beforeUnload?.Invoke();
                }
                catch (Exception ex)
                {
                    Debug.LogError("DynamicLoader.OnDestroy exception: " + ex.Message);
                }

                CloseLibrary();
            }
        }

        #region
        private static void OpenLibrary()
        {
            string curDir = IO.Directory.GetCurrentDirectory();
            // Switching to the plugin folder lets the loader find libraries stored beside the
            // plugin; the old directory is restored on both success and failure.
            IO.Directory.SetCurrentDirectory(IO.Path.GetDirectoryName(pluginPath));
            libraryHandle = LoadLibrary(pluginPath);
            if (libraryHandle == IntPtr.Zero)
            {
                IO.Directory.SetCurrentDirectory(curDir);
                throw new Exception("Couldn't open native library: " + pluginPath);
            }

            IO.Directory.SetCurrentDirectory(curDir);
            Debug.Log($"Library loaded : {IO.Path.GetFileName(pluginPath)}");
        }

        private static void CloseLibrary()
        {
            if (libraryHandle != IntPtr.Zero)
            {
                FreeLibrary(libraryHandle);
                libraryHandle = IntPtr.Zero;
                Debug.Log($"Library unloaded : {IO.Path.GetFileName(pluginPath)}");
            }
        }

        public static T GetDelegate<T>(string functionName) where T : class
        {
            // The lookup uses the handle currently held, so it is zero until Start has loaded the
            // library.
            IntPtr functionHandle = GetProcAddress(libraryHandle, functionName);
            if (functionHandle == IntPtr.Zero)
            {
                throw new Exception("Couldn't get function: " + functionName);
            }

            return Marshal.GetDelegateForFunctionPointer(functionHandle, typeof(T)) as T;
        }
        #endregion
    }
}
