using System;
using System.Configuration;

namespace Engine.Dtd.Configuration
{
    /// <summary>
    /// Holds the <see cref="PublicElement"/> items of the entity catalog, keyed by public identifier.
    /// </summary>
    public sealed class PublicElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Gets the location of the entity with the specified public identifier.
        /// </summary>
        /// <param name="publicId">A public identifier.</param>
        /// <returns>The item of the public identifier or null if the catalog does not contain it.</returns>
        public new PublicElement this[String publicId]
        {
            get { return (PublicElement)this.BaseGet(publicId); }
        }

        /// <summary>
        /// Adds an item to the catalog.
        /// </summary>
        /// <param name="element">The item to add.</param>
        public void Add(PublicElement element)
        {
            this.BaseAdd(element);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PublicElement();
        }

        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((PublicElement)element).PublicId;
        }
    }
}
