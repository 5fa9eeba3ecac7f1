/*
 * Loads a native overlay library at runtime. Initialize refuses in the editor, after an earlier
 * successful call, or when the stub library is missing from the Plugins folder under the data
 * path. Otherwise it loads that file by full path and calls the library's init entry point,
 * treating a return of 0 as success and logging each outcome.
 */
using System;
using Utility;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Console = Utility.Console;

public static class CurseOverlayHelper
{
    private static bool _isInitialized;

    [DllImport("CurseLoaderStub", EntryPoint = "CurseInit")]
    private static extern int CurseInit();

    [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
    public static extern IntPtr LoadLibrary(string dllToLoad);

    private static bool IsPlatformSupported()
    {
        if (Application.isEditor)
        {
            return false;
        }
        return true;
    }

    public static bool Initialize()
    {
        try
        {
            if (_isInitialized)
            {
                Console.LogWarning("[Curse Overlay] Attempted to initialize again. Already initialized.");
                return false;
            }
            if (!IsPlatformSupported())
            {
                Console.LogWarning("[Curse Overlay] Loading Curse Voice overlay on this platform is not supported.");
                return false;
            }
            Console.Log("[Curse Overlay] Initializing overlay...");
            string nativePath = GetNativePath();
            if (!File.Exists(nativePath))
            {
                Console.LogWarning("[Curse Overlay] Unable to find DLL in plugins folder.");
                return false;
            }
            // Loading by full path first lets the imported entry point bind to the module already
            // loaded into the process, rather than to one found through a search-path lookup.
            LoadLibrary(nativePath);
            int num = CurseInit();
            if (num == 0)
            {
                Console.Log("[Curse Overlay] Successfully initialized.");
                // The flag is set only on success, so a non-zero result leaves later calls free to
                // try again.
                _isInitialized = true;
            }
            else
            {
                Console.LogWarning("[Curse Overlay] Problem while initializing. Result = " + num);
            }
            return num == 0;
        }
        catch (Exception ex)
        {
            // Any exception thrown while loading or calling into the library is logged and
            // reported as false.
            Console.LogError("[Curse Overlay] Error while initializing overlay. Reason: " + ex.Message);
        }
        return false;
    }

    private static string GetNativePath()
    {
        string path = Path.Combine(Application.dataPath, "Plugins");
        return Path.Combine(path, "CurseLoaderStub.dll");
    }
}
