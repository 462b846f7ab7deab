// Stand-in for Awesomium.NET 1.7 (Awesomium.Core.JSValue, JSObject and the bound-method delegate):
// JavaScript values as a page would hand them to the C# side, with JavaScript's conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Awesomium.Core
{
    public delegate void JavascriptMethodEventHandler(object sender, JavascriptMethodEventArgs e);

    public class JavascriptMethodEventArgs : EventArgs
    {
        public JavascriptMethodEventArgs(JSValue[] arguments)
        {
            this.Arguments = arguments;
        }

        public JSValue[] Arguments { get; private set; }

        public JSValue Result { get; set; }
    }

    /// <summary>
    /// A JavaScript value: undefined (the default), null, a boolean, a number, a string, an array or
    /// an object.
    /// </summary>
    public struct JSValue : IEquatable<JSValue>
    {
        private static readonly object NullMarker = new object();

        private readonly object value;

        private JSValue(object value)
        {
            this.value = value;
        }

        public JSValue(string value) : this(value ?? NullMarker) { }

        public JSValue(bool value) : this((object)value) { }

        public JSValue(double value) : this((object)value) { }

        public JSValue(JSValue[] value) : this(value ?? NullMarker) { }

        public JSValue(JSObject value) : this(value ?? NullMarker) { }

        public static JSValue Null => new JSValue(NullMarker);

        public static JSValue Undefined => default(JSValue);

        public bool IsNull => this.value == NullMarker;

        public bool IsUndefined => this.value == null;

        public bool IsBoolean => this.value is bool;

        public static implicit operator JSValue(string value) => new JSValue(value);

        public static implicit operator JSValue(bool value) => new JSValue(value);

        public static implicit operator JSValue(int value) => new JSValue((double)value);

        public static implicit operator JSValue(double value) => new JSValue(value);

        public static explicit operator string(JSValue v) => v.IsNull || v.IsUndefined ? null : v.ToString();

        public static explicit operator double(JSValue v)
        {
            switch (v.value)
            {
                case double d: return d;
                case bool b: return b ? 1 : 0;
                case string s:
                    double parsed;
                    return s.Trim().Length == 0 ? 0 : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : double.NaN;
                default: return v.IsNull ? 0 : double.NaN;
            }
        }

        public static explicit operator int(JSValue v)
        {
            double d = (double)v;
            return double.IsNaN(d) || double.IsInfinity(d) ? 0 : (int)d;
        }

        public static explicit operator bool(JSValue v)
        {
            switch (v.value)
            {
                case bool b: return b;
                case double d: return d != 0 && !double.IsNaN(d);
                case string s: return s.Length > 0;
                default: return v.value is JSValue[] || v.value is JSObject;
            }
        }

        public static explicit operator JSValue[](JSValue v)
        {
            return v.value as JSValue[] ?? throw new InvalidCastException("The value is not an array.");
        }

        public static explicit operator JSObject(JSValue v)
        {
            return v.value as JSObject ?? throw new InvalidCastException("The value is not an object.");
        }

        public static bool operator ==(JSValue a, JSValue b) => a.Equals(b);

        public static bool operator !=(JSValue a, JSValue b) => !a.Equals(b);

        public bool Equals(JSValue other) => Equals(this.value, other.value);

        public override bool Equals(object obj) => obj is JSValue other && this.Equals(other);

        public override int GetHashCode() => this.value == null ? 0 : this.value.GetHashCode();

        /// <summary>The value as JavaScript's String() gives it.</summary>
        public override string ToString()
        {
            switch (this.value)
            {
                case null: return "undefined";
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case string s: return s;
                case JSValue[] a: return string.Join(",", a.Select(v => v.IsNull || v.IsUndefined ? string.Empty : v.ToString()));
                case JSObject _: return "[object Object]";
                default: return "null";
            }
        }

        /// <summary>Reads a JSON value (as a page would pass it) into a JSValue.</summary>
        internal static JSValue FromJson(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Boolean: return new JSValue((bool)token);
                case JTokenType.Integer:
                case JTokenType.Float: return new JSValue((double)token);
                case JTokenType.String: return new JSValue((string)token);
                case JTokenType.Array: return new JSValue(token.Select(FromJson).ToArray());
                case JTokenType.Object:
                    JSObject obj = new JSObject(null);
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        obj[property.Name] = FromJson(property.Value);
                    }
                    return new JSValue(obj);
                case JTokenType.Undefined: return Undefined;
                default: return Null;
            }
        }

        /// <summary>The value as JSON text, as a page would see it.</summary>
        internal JToken ToJson()
        {
            switch (this.value)
            {
                case null: return JValue.CreateUndefined();
                case double d when d == Math.Floor(d) && Math.Abs(d) < 1e15: return new JValue((long)d);
                case JSValue[] a: return new JArray(a.Select(v => v.ToJson()));
                case JSObject o: return new JObject(o.Properties.Select(p => new JProperty(p.Key, p.Value.ToJson())));
                default: return this.IsNull ? JValue.CreateNull() : new JValue(this.value);
            }
        }
    }

    /// <summary>
    /// A JavaScript object: its properties, and the methods the C# side binds on it, which a page
    /// (or WebCore.InvokeBoundMethod) calls by name.
    /// </summary>
    public class JSObject : IDisposable
    {
        private readonly Dictionary<string, Tuple<bool, JavascriptMethodEventHandler>> methods = new Dictionary<string, Tuple<bool, JavascriptMethodEventHandler>>();

        internal JSObject(string name)
        {
            this.Name = name;
        }

        internal string Name { get; private set; }

        internal Dictionary<string, JSValue> Properties { get; } = new Dictionary<string, JSValue>();

        public JSValue this[string name]
        {
            get
            {
                JSValue value;
                return this.Properties.TryGetValue(name, out value) ? value : JSValue.Undefined;
            }
            set
            {
                this.Properties[name] = value;
            }
        }

        /// <summary>Binds a method the page can call; a later bind under the same name replaces it.</summary>
        public void Bind(string methodName, bool hasReturnValue, JavascriptMethodEventHandler handler)
        {
            lock (this.methods)
            {
                this.methods[methodName] = Tuple.Create(hasReturnValue, handler);
            }
        }

        /// <summary>
        /// The wrapper alone is released; the page's global object keeps its bound methods, as in
        /// the engine.
        /// </summary>
        public void Dispose()
        {
        }

        internal bool TryInvoke(string methodName, JSValue[] arguments, out JSValue result)
        {
            Tuple<bool, JavascriptMethodEventHandler> method;
            lock (this.methods)
            {
                if (!this.methods.TryGetValue(methodName, out method))
                {
                    result = JSValue.Undefined;
                    return false;
                }
            }
            JavascriptMethodEventArgs e = new JavascriptMethodEventArgs(arguments);
            method.Item2(this, e);
            result = method.Item1 ? e.Result : JSValue.Undefined;
            return true;
        }
    }
}
