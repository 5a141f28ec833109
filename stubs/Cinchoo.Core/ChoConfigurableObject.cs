// Stand-in for the Cinchoo framework's configuration objects: settings classes whose values and events are shared
// by all instances of a class, loaded from and written to XML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Cinchoo.Core.Xml.Serialization;

namespace Cinchoo.Core.Configuration
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ChoNameValueConfigurationSectionAttribute : Attribute
    {
        public ChoNameValueConfigurationSectionAttribute(string configElementPath)
        {
            ConfigElementPath = configElementPath;
        }

        public string ConfigElementPath { get; private set; }
        public bool Silent { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ChoPropertyInfoAttribute : Attribute
    {
        public ChoPropertyInfoAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string DefaultValue { get; set; }
    }

    public class ChoConfigurationObjectEventArgs : EventArgs
    {
    }

    public class ChoPreviewConfigurationObjectEventArgs : ChoConfigurationObjectEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ChoConfigurationObjectMemberEventArgs : EventArgs
    {
        public ChoConfigurationObjectMemberEventArgs(string memberName, object value)
        {
            MemberName = memberName;
            Value = value;
        }

        public string MemberName { get; private set; }
        public object Value { get; private set; }
    }

    public class ChoConfigurationObjectMemberErrorEventArgs : ChoConfigurationObjectMemberEventArgs
    {
        public ChoConfigurationObjectMemberErrorEventArgs(string memberName, object value, Exception exception)
            : base(memberName, value)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// The members marked with ChoPropertyInfo take their defaults from it. A class reads and writes its members
    /// through GetValue and SetValue, which all its instances share, the way one configuration section is shared by
    /// the program; plain auto-properties get the shared values when an instance is made, loaded or reset.
    /// </summary>
    public abstract class ChoConfigurableObject
    {
        #region Shared State
        private class ChoConfigurationState
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public EventHandler<ChoPreviewConfigurationObjectEventArgs> BeforeLoaded;
            public EventHandler<ChoConfigurationObjectEventArgs> AfterLoaded;
            public EventHandler<ChoConfigurationObjectEventArgs> AfterPersisted;
            public EventHandler<ChoConfigurationObjectMemberEventArgs> AfterMemberSet;
            public EventHandler<ChoConfigurationObjectMemberErrorEventArgs> MemberLoadError;
        }

        private static readonly Dictionary<Type, ChoConfigurationState> _states = new Dictionary<Type, ChoConfigurationState>();
        private readonly ChoConfigurationState _state;
        #endregion Shared State

        protected ChoConfigurableObject()
        {
            lock (_states)
            {
                if (!_states.TryGetValue(GetType(), out _state))
                {
                    _states.Add(GetType(), _state = new ChoConfigurationState());
                    SetDefaults();
                }
            }
            CopyValuesToMembers();
        }

        #region Events
        public event EventHandler<ChoPreviewConfigurationObjectEventArgs> BeforeConfigurationObjectLoaded
        {
            add { _state.BeforeLoaded += value; }
            remove { _state.BeforeLoaded -= value; }
        }

        public event EventHandler<ChoConfigurationObjectEventArgs> AfterConfigurationObjectLoaded
        {
            add { _state.AfterLoaded += value; }
            remove { _state.AfterLoaded -= value; }
        }

        public event EventHandler<ChoConfigurationObjectEventArgs> AfterConfigurationObjectPersisted
        {
            add { _state.AfterPersisted += value; }
            remove { _state.AfterPersisted -= value; }
        }

        public event EventHandler<ChoConfigurationObjectMemberEventArgs> AfterConfigurationObjectMemberSet
        {
            add { _state.AfterMemberSet += value; }
            remove { _state.AfterMemberSet -= value; }
        }

        public event EventHandler<ChoConfigurationObjectMemberErrorEventArgs> ConfigurationObjectMemberLoadError
        {
            add { _state.MemberLoadError += value; }
            remove { _state.MemberLoadError -= value; }
        }
        #endregion Events

        #region Members
        protected T GetValue<T>([CallerMemberName] string memberName = null)
        {
            return (T)_state.Values[memberName];
        }

        protected void SetValue(object value, [CallerMemberName] string memberName = null)
        {
            _state.Values[memberName] = value;
            _state.AfterMemberSet?.Invoke(this, new ChoConfigurationObjectMemberEventArgs(memberName, value));
        }

        private IEnumerable<PropertyInfo> Members
        {
            get { return GetType().GetProperties().Where(member => member.IsDefined(typeof(ChoPropertyInfoAttribute), true)); }
        }

        private static ChoPropertyInfoAttribute GetPropertyInfo(PropertyInfo member)
        {
            return (ChoPropertyInfoAttribute)member.GetCustomAttributes(typeof(ChoPropertyInfoAttribute), true)[0];
        }

        /// <summary>
        /// Turns a configured text, or a value set through a binding, into the member's type.
        /// </summary>
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type == typeof(ChoCDATA))
                return new ChoCDATA(value.ToString());
            return TypeDescriptor.GetConverter(type).ConvertFrom(null, CultureInfo.InvariantCulture, value);
        }

        private void SetDefaults()
        {
            foreach (PropertyInfo member in Members)
                _state.Values[member.Name] = ConvertTo(GetPropertyInfo(member).DefaultValue, member.PropertyType);
        }

        private void CopyValuesToMembers()
        {
            foreach (PropertyInfo member in Members)
            {
                // A member kept through SetValue already holds the shared value; setting it again would report a
                // change that did not happen.
                object value = _state.Values[member.Name];
                if (!Equals(member.GetValue(this), value))
                    member.SetValue(this, value);
            }
        }
        #endregion Members

        #region Load and Save
        /// <summary>
        /// Takes the values of a section written by ToXml; a member the section leaves out gets its default. A
        /// value that cannot be read raises ConfigurationObjectMemberLoadError, and throws unless it is handled.
        /// </summary>
        public void LoadXml(string xml)
        {
            ChoPreviewConfigurationObjectEventArgs previewArgs = new ChoPreviewConfigurationObjectEventArgs();
            _state.BeforeLoaded?.Invoke(this, previewArgs);
            if (previewArgs.Cancel)
                return;

            SetDefaults();
            Dictionary<string, string> values = XElement.Parse(xml).Elements("add").ToDictionary(element => (string)element.Attribute("key"), element => (string)element.Attribute("value"));
            foreach (PropertyInfo member in Members)
            {
                string value;
                if (!values.TryGetValue(GetPropertyInfo(member).Name, out value))
                    continue;

                try
                {
                    _state.Values[member.Name] = ConvertTo(value, member.PropertyType);
                }
                catch (Exception ex)
                {
                    ChoConfigurationObjectMemberErrorEventArgs errorArgs = new ChoConfigurationObjectMemberErrorEventArgs(member.Name, value,
                        new FormatException("Failed to load '{0}' from '{1}': {2}".FormatString(member.Name, value, ex.Message), ex));
                    _state.MemberLoadError?.Invoke(this, errorArgs);
                    if (!errorArgs.Handled)
                        throw errorArgs.Exception;
                }
            }
            CopyValuesToMembers();
            _state.AfterLoaded?.Invoke(this, new ChoConfigurationObjectEventArgs());
        }

        /// <summary>
        /// A name-value section, e.g. &lt;appSettings&gt;&lt;add key="moveFiles" value="True" /&gt;&lt;/appSettings&gt;.
        /// </summary>
        public string ToXml()
        {
            ChoNameValueConfigurationSectionAttribute section = (ChoNameValueConfigurationSectionAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ChoNameValueConfigurationSectionAttribute));
            return new XElement(section != null ? section.ConfigElementPath : GetType().Name,
                Members.Select(member => new XElement("add",
                    new XAttribute("key", GetPropertyInfo(member).Name),
                    new XAttribute("value", Convert.ToString(member.GetValue(this), CultureInfo.InvariantCulture) ?? String.Empty)))).ToString();
        }

        /// <summary>
        /// Brings back the defaults, a load of its own: AfterConfigurationObjectLoaded is raised.
        /// </summary>
        public void Reset()
        {
            SetDefaults();
            CopyValuesToMembers();
            _state.AfterLoaded?.Invoke(this, new ChoConfigurationObjectEventArgs());
        }
        #endregion Load and Save
    }
}

namespace Cinchoo.Core.Xml.Serialization
{
    /// <summary>
    /// A settings member's text, such as a script template; cast it to string to read it.
    /// </summary>
    public class ChoCDATA
    {
        public ChoCDATA(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        public static explicit operator string(ChoCDATA cdata)
        {
            return cdata == null ? null : cdata.Value;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
