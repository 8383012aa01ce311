// Stand-in for Xilium.CefGlue's CefRuntime, CefMainArgs and CefSettings. No engine is loaded:
// every process is the main process and start-up and shut-down have nothing to do.
using System;

namespace Xilium.CefGlue
{
    /// <summary>
    /// Arguments of the process, handed to ExecuteProcess and Initialize.
    /// </summary>
    public sealed class CefMainArgs
    {
        public CefMainArgs(string[] args)
        {
        }
    }

    /// <summary>
    /// Engine settings; kept, not acted on.
    /// </summary>
    public sealed class CefSettings
    {
        public bool MultiThreadedMessageLoop { get; set; }

        public bool WindowlessRenderingEnabled { get; set; }
    }

    public static class CefRuntime
    {
        /// <summary>
        /// There are no native libraries to load.
        /// </summary>
        public static void Load()
        {
        }

        /// <summary>
        /// Returns -1: this is always the main process, never an engine subprocess.
        /// </summary>
        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            return -1;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
        }

        public static void Shutdown()
        {
        }
    }
}
