using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Holds the names of the elements included in a content model.
    /// </summary>
    public sealed class InclusionCollection : Collection<DName>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InclusionCollection"/> class.
        /// </summary>
        /// <param name="contentModel">The content model the inclusions belong to.</param>
        /// <param name="names">The names of the included elements.</param>
        public InclusionCollection(DContentModel contentModel, IEnumerable<DName> names)
        {
            Guard.ArgumentNotNull(contentModel, "contentModel");
            Guard.ArgumentNotNull(names, "names");

            this.ContentModel = contentModel;
            foreach(DName name in names)
                this.Add(name);
        }

        /// <summary>
        /// Gets the content model the inclusions belong to.
        /// </summary>
        public DContentModel ContentModel { get; private set; }
    }
}
