// Stand-in for Xilium.CefGlue's V8 types (CefV8Value, CefV8Context, CefV8Handler,
// CefV8Exception, CefV8PropertyAttribute). A value holds a plain .NET value, an object's
// properties sit in a dictionary, and a function calls its handler.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public enum CefV8PropertyAttribute
    {
        None = 0
    }

    /// <summary>
    /// Native side of a script function: answers a call by name.
    /// </summary>
    public abstract class CefV8Handler
    {
        protected abstract bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception);

        internal bool Call(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            return Execute(name, obj, arguments, out returnValue, out exception);
        }
    }

    public sealed class CefV8Exception
    {
        internal CefV8Exception(string message, int lineNumber)
        {
            Message = message;
            LineNumber = lineNumber;
        }

        public string Message { get; private set; }

        public int LineNumber { get; private set; }
    }

    /// <summary>
    /// A script context and its global object. No engine thread runs, so entering and leaving
    /// have nothing to do.
    /// </summary>
    public sealed class CefV8Context
    {
        private readonly CefV8Value _global = CefV8Value.CreateObject();

        internal CefV8Context()
        {
        }

        public void Enter()
        {
        }

        public void Exit()
        {
        }

        public CefV8Value GetGlobal()
        {
            return _global;
        }
    }

    public sealed class CefV8Value
    {
        private enum Kind
        {
            Undefined,
            String,
            Function,
            Object
        }

        private readonly Kind _kind;
        private readonly object _value;
        private readonly string _functionName;
        private readonly CefV8Handler _handler;
        private readonly Dictionary<string, CefV8Value> _properties = new Dictionary<string, CefV8Value>();
        private CefV8Exception _exception;

        private CefV8Value(Kind kind, object value, string functionName, CefV8Handler handler)
        {
            _kind = kind;
            _value = value;
            _functionName = functionName;
            _handler = handler;
        }

        public static CefV8Value CreateString(string value)
        {
            return new CefV8Value(Kind.String, value, null, null);
        }

        public static CefV8Value CreateFunction(string name, CefV8Handler handler)
        {
            return new CefV8Value(Kind.Function, null, name, handler);
        }

        internal static CefV8Value CreateUndefined()
        {
            return new CefV8Value(Kind.Undefined, null, null, null);
        }

        internal static CefV8Value CreateObject()
        {
            return new CefV8Value(Kind.Object, null, null, null);
        }

        public bool IsString
        {
            get { return _kind == Kind.String; }
        }

        public bool IsInt
        {
            get { return _value is int; }
        }

        public bool IsDouble
        {
            get { return _value is double; }
        }

        public bool IsBool
        {
            get { return _value is bool; }
        }

        public bool IsDate
        {
            get { return _value is DateTime; }
        }

        public string GetStringValue()
        {
            return _value as string;
        }

        public int GetIntValue()
        {
            return _value is int ? (int)_value : 0;
        }

        public double GetDoubleValue()
        {
            return _value is double ? (double)_value : 0d;
        }

        public bool GetBoolValue()
        {
            return _value is bool && (bool)_value;
        }

        public DateTime GetDateValue()
        {
            return _value is DateTime ? (DateTime)_value : default(DateTime);
        }

        /// <summary>
        /// The named property, or an undefined value when it was never set.
        /// </summary>
        public CefV8Value GetValue(string key)
        {
            CefV8Value value;
            return _properties.TryGetValue(key, out value) ? value : CreateUndefined();
        }

        public bool SetValue(string key, CefV8Value value, CefV8PropertyAttribute attribute)
        {
            _properties[key] = value;
            return true;
        }

        /// <summary>
        /// True when the last call of this function ended in an exception.
        /// </summary>
        public bool HasException
        {
            get { return _exception != null; }
        }

        public CefV8Exception GetException()
        {
            return _exception;
        }

        /// <summary>
        /// Calls the function's handler with its own name. A handler that does not answer the
        /// name gives undefined; an exception text from the handler, or a call of something that
        /// is not a function, is kept for HasException/GetException.
        /// </summary>
        public CefV8Value ExecuteFunctionWithContext(CefV8Context context, CefV8Value obj, CefV8Value[] arguments)
        {
            _exception = null;
            if (_kind != Kind.Function)
            {
                _exception = new CefV8Exception("TypeError: not a function", 0);
                return null;
            }
            CefV8Value returnValue;
            string exception;
            bool handled = _handler.Call(_functionName, obj, arguments, out returnValue, out exception);
            if (exception != null)
            {
                _exception = new CefV8Exception(exception, 0);
                return null;
            }
            return handled && returnValue != null ? returnValue : CreateUndefined();
        }
    }
}
