/*
 * Lets page script call into .NET. When CEF invokes a function bound to this handler under the
 * name Cef2CsNatively, the call goes to Global.CallMethod together with the object given at
 * construction, and the resulting string is returned to the script.
 */
using Xilium.CefGlue;
using System.Windows;

namespace TelroNor.BrowserCommon
{
    public class CefJsV8Handler : CefV8Handler
    {
        private object ObjectJs;

        public CefJsV8Handler(object obj)
        {
            ObjectJs = obj;
        }

        protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            exception = null;

            switch (name)
            {
                case "Cef2CsNatively":
                    try
                    {
                        // A call with fewer than two arguments makes this indexing throw, and the
                        // catch below turns that into a script exception message.
                        string methodName = arguments[0].GetStringValue();
                        string paramValues = arguments[1].GetStringValue();

                        string result = Global.CallMethod(ObjectJs, methodName, paramValues);

                        returnValue = CefV8Value.CreateString(result);
                    }
                    catch (System.Exception ex)
                    {
                        // The page gets a script exception instead of the renderer crashing.
                        returnValue = null;
                        exception = ex.Message;
                    }
                    return true;
                // Returning false tells CEF that this handler did not handle the function name.
                default:
                    returnValue = null;
                    return false;
            }
        }
    }
}
