// Stand-in for Xilium.CefGlue's process messages: CefProcessId, CefProcessMessage and
// CefListValue (an indexed list of simple values).
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public enum CefProcessId
    {
        Browser
    }

    /// <summary>
    /// A named message with an argument list.
    /// </summary>
    public sealed class CefProcessMessage
    {
        private CefProcessMessage(string name)
        {
            Name = name;
            Arguments = new CefListValue();
        }

        public static CefProcessMessage Create(string name)
        {
            return new CefProcessMessage(name);
        }

        public string Name { get; private set; }

        public CefListValue Arguments { get; private set; }
    }

    /// <summary>
    /// Values kept by index; a getter returns the value stored at that index.
    /// </summary>
    public sealed class CefListValue
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        internal CefListValue()
        {
        }

        public string GetString(int index)
        {
            object value;
            return _values.TryGetValue(index, out value) ? value as string : null;
        }

        public void SetString(int index, string value)
        {
            _values[index] = value;
        }

        public void SetInt(int index, int value)
        {
            _values[index] = value;
        }

        public void SetDouble(int index, double value)
        {
            _values[index] = value;
        }

        public void SetBool(int index, bool value)
        {
            _values[index] = value;
        }
    }
}
