/*
 * Marks a behaviour class with a name, description, version and a flag for whether it listens to
 * requests, all fixed at construction. It also carries settable flags for icon, configurability,
 * single configuration and stacking. The attribute is allowed once per class and is not inherited
 * by subclasses.
 */
using System;

namespace HuntercoinME.Behaviour.SDK
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BehaviourDefinitionAttribute :
        Attribute
    {
        private readonly bool _listenToRequests;
        private readonly string _description;
        private readonly string _name;
        private readonly string _version;

        public string Name
        {
            get { return _name; }
        }

        public string Description
        {
            get { return _description; }
        }

        public bool ListenToRequests
        {
            get { return _listenToRequests; }
        }

        public string Version
        {
            get { return _version; }
        }

        public string Icon { get; set; }

        public bool Configurable { get; set; }

        public bool SingleConfiguration { get; set; }

        public bool Unstackable { get; set; }

        public BehaviourDefinitionAttribute(string name, string description, bool listenToRequests, string version)
        {
            this._name = name;
            this._description = description;
            this._listenToRequests = listenToRequests;
            this._version = version;
            // These defaults are set in the constructor; named arguments in an attribute usage are
            // applied after it and so override them.
            Configurable = true;
            Icon = null;
            SingleConfiguration = false;
            Unstackable = false;
        }
    }
}
