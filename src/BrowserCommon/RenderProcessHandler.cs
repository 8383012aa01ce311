/*
 * Runs in the CEF render process and links page JavaScript with the host. Each new V8 context gets
 * a global JS function Cef2CsNatively, backed by a CefJsV8Handler. A "Cef2CsNatively" message from
 * the browser process is handled by calling the page's JsFuncShowMessage with the message text.
 * The reply goes back either as "ReturnJsException" or as "ReturnJsMsg" carrying the result. The
 * main frame's V8 context is entered before any JS work and exited in finally on every path.
 */
using Xilium.CefGlue;
using Xilium.CefGlue.WPF;

namespace TelroNor.BrowserCommon
{
    public class RenderProcessHandler : CefRenderProcessHandler
    {
        public CefV8Handler Cef;

        protected override bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            // Messages with any other name return false, so they are left unhandled.
            if (message.Name == "Cef2CsNatively")
            {
                var messageText = message.Arguments.GetString(0);
                var mainFrameCtx = browser.GetMainFrame().V8Context;
                mainFrameCtx.Enter();
                try
                {
                    var global = mainFrameCtx.GetGlobal();
                    var jsFunc = global.GetValue("JsFuncShowMessage");
                    var jsArg = CefV8Value.CreateString(messageText);
                    // The function is passed as its own this-object, and its one argument is the
                    // message text as a JS string.
                    var result = jsFunc.ExecuteFunctionWithContext(mainFrameCtx, jsFunc, new[] { jsArg });

                    if (jsFunc.HasException)
                    {
                        var exc = jsFunc.GetException();
                        var resMsg = CefProcessMessage.Create("ReturnJsException");
                        var _lst = resMsg.Arguments;
                        _lst.SetString(0, exc.Message + ":" + exc.LineNumber);
                        browser.SendProcessMessage(CefProcessId.Browser, resMsg);
                        return false;
                    }


                    var resMsg2 = CefProcessMessage.Create("ReturnJsMsg");
                    var _lst2 = resMsg2.Arguments;
                    // Each check that matches writes argument slot 0, so a later match overwrites
                    // an earlier one. Dates are sent as strings. Results of any other type leave
                    // the argument list empty.
                    if (result.IsString) _lst2.SetString(0, result.GetStringValue());
                    if (result.IsInt)
                    {
                        _lst2.SetInt(0, result.GetIntValue());
                    }
                    if (result.IsDouble)
                    {
                        _lst2.SetDouble(0, result.GetDoubleValue());
                    }
                    if (result.IsBool)
                    {
                        _lst2.SetBool(0, result.GetBoolValue());
                    }
                    if (result.IsDate) _lst2.SetString(0, result.GetDateValue().ToString());
                    browser.SendProcessMessage(CefProcessId.Browser, resMsg2);
                    return true;
                }
                finally
                {
                    mainFrameCtx.Exit();
                }
            }
            return false;
        }

        protected override void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            var global = context.GetGlobal();
            // Every context, one per frame and per navigation, gets its own handler with a fresh
            // JsEvent.
            CefV8Handler handler = new CefJsV8Handler(new JsEvent());
            var func = CefV8Value.CreateFunction("Cef2CsNatively", handler);
            global.SetValue("Cef2CsNatively", func, CefV8PropertyAttribute.None);
            base.OnContextCreated(browser, frame, context);
        }

        protected override void OnWebKitInitialized()
        {
            base.OnWebKitInitialized();
        }
    }
}
