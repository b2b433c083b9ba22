using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents the content model of an element declaration.
    /// </summary>
    [DebuggerDisplay("{Groups}")]
    public sealed class DContentModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DContentModel"/> class.
        /// </summary>
        /// <param name="groups">The model groups of the content.</param>
        public DContentModel(DModelGroups groups)
        {
            Guard.ArgumentNotNull(groups, "groups");

            this.Groups = groups;
            this.Inclusions = new InclusionCollection(this, new DName[0]);
        }

        /// <summary>
        /// Gets the model groups of the content.
        /// </summary>
        public DModelGroups Groups { get; private set; }

        /// <summary>
        /// Gets the type of the content.
        /// </summary>
        public DContentModelType ContentType { get; internal set; }

        /// <summary>
        /// Gets the names of the elements excluded from the content; null when there are none.
        /// </summary>
        public ICollection<DName> Exclusions { get; internal set; }

        /// <summary>
        /// Gets the names of the elements included in the content.
        /// </summary>
        public InclusionCollection Inclusions { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the content mixes character data with elements.
        /// </summary>
        public Boolean Mixed
        {
            get
            {
                Boolean text = false, elements = false;
                foreach(DElement element in this.Groups)
                {
                    if(element.Name == DName.PCData)
                        text = true;
                    else
                        elements = true;
                }
                return text && elements;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the content is character data only.
        /// </summary>
        public Boolean TextOnly
        {
            get
            {
                if(this.ContentType == DContentModelType.CData || this.ContentType == DContentModelType.RCData)
                    return true;
                if(this.Groups.Count == 0)
                    return false;
                foreach(DElement element in this.Groups)
                {
                    if(element.Name != DName.PCData)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Determines whether the content allows an element with the specified name.
        /// </summary>
        /// <param name="name">The name of an element.</param>
        /// <returns>true if the name is in the model groups or the inclusions and is not excluded; otherwise, false.</returns>
        public Boolean Exists(DName name)
        {
            if(this.Exclusions != null && this.Exclusions.Contains(name))
                return false;
            return this.Groups.Contains(name) || this.Inclusions.Contains(name);
        }
    }
}
