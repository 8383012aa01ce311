using System;
using System.IO.MemoryMappedFiles;
using System.Windows;
using TelroNor.BrowserCommon;
using TelroNor.Other;
using Xilium.CefGlue;

namespace TelroNor
{
    /// <summary>
    /// The program: its first window is UserLogin (StartupUri), and it ends when the main window closes.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 消息交换区: the reply handlers write to it with OpenExisting, so the program creates it and holds it while it runs.
        /// </summary>
        private MemoryMappedFile messageExchangeCenter;

        private bool cefInitialized;

        protected override void OnStartup(StartupEventArgs e)
        {
            //浏览器引擎: a browser subprocess runs the same exe and ends here with its exit code, before any window
            CefRuntime.Load();
            CefMainArgs mainArgs = new CefMainArgs(e.Args);
            SampleCefApp cefApp = new SampleCefApp();
            int exitCode = CefRuntime.ExecuteProcess(mainArgs, cefApp, IntPtr.Zero);
            if (exitCode >= 0)
            {
                StartupUri = null;
                Shutdown(exitCode);
                return;
            }

            // The pipe server starts with PublicProperty, so it listens before any renderer starts.
            var ps = PublicProperty.PS;
            messageExchangeCenter = MemoryMappedFile.CreateOrOpen("WelvidexMessageExchangeCenter", 10240);

            CefRuntime.Initialize(mainArgs, new CefSettings { MultiThreadedMessageLoop = true, WindowlessRenderingEnabled = true }, cefApp, IntPtr.Zero);
            cefInitialized = true;

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (cefInitialized)
            {
                CefRuntime.Shutdown();
            }
            base.OnExit(e);
        }
    }
}
