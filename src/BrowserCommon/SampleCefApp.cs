/*
 * Gives each render process the single RenderProcessHandler built in the constructor, and leaves
 * the command line unchanged.
 */
using Xilium.CefGlue;

namespace TelroNor.BrowserCommon
{
    internal sealed class SampleCefApp : CefApp
    {
        private CefRenderProcessHandler _renderProcessHandler;

        public SampleCefApp()
        {
            _renderProcessHandler = new RenderProcessHandler();
        }

        /// <summary>
        /// Empty, so switches pass through unmodified.
        /// </summary>
        protected override void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
        }

        protected override CefRenderProcessHandler GetRenderProcessHandler()
        {
            return _renderProcessHandler;
        }
    }
}
