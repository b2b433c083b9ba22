/*
 * Event data carrying one name string, which the constructor passes to Guard before storing and
 * which outside callers can only read.
 */
using System;

namespace Engine.Sgml.Configuration
{
    internal sealed class BehaviorChangedEventArgs : EventArgs
    {
        public BehaviorChangedEventArgs(string name)
        {
            Guard.ArgumentNotNullOrWhitespace(name, "name");

            Name = name;
        }

        public string Name { get; private set; }
    }
}
