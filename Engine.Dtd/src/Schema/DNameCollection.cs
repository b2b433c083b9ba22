using System;
using System.Collections.Generic;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Holds one shared <see cref="DName"/> instance per name of a DTD.
    /// </summary>
    public sealed class DNameCollection
    {
        private Dictionary<String, DName> names;
        private Dictionary<String, DName> ignoreCaseNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="DNameCollection"/> class.
        /// </summary>
        public DNameCollection()
        {
            this.names = new Dictionary<String, DName>(StringComparer.Ordinal);
            this.ignoreCaseNames = new Dictionary<String, DName>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the shared instance of the specified name, adding it when it is absent.
        /// </summary>
        /// <param name="name">A case-sensitive name.</param>
        /// <returns>The shared instance of the name.</returns>
        public DName Add(String name)
        {
            Guard.ArgumentNotNull(name, "name");

            if(name == "PCDATA" || name == "#PCDATA")
                return DName.PCData;
            if(name == "CDATA")
                return DName.CData;

            DName result;
            if(!this.names.TryGetValue(name, out result))
            {
                result = new DName(name);
                this.names.Add(name, result);
                if(!this.ignoreCaseNames.ContainsKey(name))
                    this.ignoreCaseNames.Add(name, result);
            }
            return result;
        }

        /// <summary>
        /// Makes the specified name the one that a lookup without case finds, so that an element
        /// name wins over an attribute name that differs from it only in case.
        /// </summary>
        /// <param name="name">A name of the collection.</param>
        internal void SetIgnoreCaseName(DName name)
        {
            this.ignoreCaseNames[name.ToString()] = name;
        }

        /// <summary>
        /// Gets the shared instance of the specified name.
        /// </summary>
        /// <param name="name">A name to look up.</param>
        /// <param name="caseSensitive">Whether the case of the name is significant.</param>
        /// <returns>The shared instance of the name or null if the collection does not contain it.</returns>
        public DName this[String name, Boolean caseSensitive]
        {
            get
            {
                DName result;
                if(caseSensitive)
                    this.names.TryGetValue(name, out result);
                else
                    this.ignoreCaseNames.TryGetValue(name, out result);
                return result;
            }
        }
    }
}
