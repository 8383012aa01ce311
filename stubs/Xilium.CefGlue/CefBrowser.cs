// Stand-in for Xilium.CefGlue's CefBrowser and CefFrame. Nothing is rendered: a frame keeps
// the address it was sent to and drops the scripts it is given.
namespace Xilium.CefGlue
{
    public sealed class CefBrowser
    {
        private readonly CefFrame _mainFrame = new CefFrame();

        internal CefBrowser()
        {
        }

        public CefFrame GetMainFrame()
        {
            return _mainFrame;
        }

        /// <summary>
        /// There is no other process to deliver to, so the message is dropped.
        /// </summary>
        public bool SendProcessMessage(CefProcessId target, CefProcessMessage message)
        {
            return false;
        }
    }

    public sealed class CefFrame
    {
        private readonly CefV8Context _context = new CefV8Context();

        internal CefFrame()
        {
        }

        /// <summary>
        /// Address of the page the frame was last sent to.
        /// </summary>
        public string Url { get; internal set; }

        public CefV8Context V8Context
        {
            get { return _context; }
        }

        /// <summary>
        /// No script engine runs; the script is dropped.
        /// </summary>
        public void ExecuteJavaScript(string code, string url, int line)
        {
        }
    }
}
