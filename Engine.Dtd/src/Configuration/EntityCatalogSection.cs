using System;
using System.Configuration;

namespace Engine.Dtd.Configuration
{
    /// <summary>
    /// Represents the "catalog" section of the application configuration: the locations of the
    /// external entities known by their public identifiers.
    /// </summary>
    public sealed class EntityCatalogSection : ConfigurationSection
    {
        /// <summary>
        /// Gets the public identifiers with their locations.
        /// </summary>
        [ConfigurationProperty("publicEntities")]
        public PublicElementCollection PublicEntities
        {
            get { return (PublicElementCollection)base["publicEntities"]; }
        }
    }
}
