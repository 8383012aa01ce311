// Stand-in for Xilium.CefGlue's CefApp, CefCommandLine and CefRenderProcessHandler: the
// overridable hooks an application hands to the engine; with no engine nothing calls them.
namespace Xilium.CefGlue
{
    /// <summary>
    /// Command line of an engine process.
    /// </summary>
    public sealed class CefCommandLine
    {
    }

    public abstract class CefApp
    {
        protected virtual void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
        }

        protected virtual CefRenderProcessHandler GetRenderProcessHandler()
        {
            return null;
        }
    }

    public abstract class CefRenderProcessHandler
    {
        protected virtual bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            return false;
        }

        protected virtual void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
        }

        protected virtual void OnWebKitInitialized()
        {
        }
    }
}
