using System;
using System.Configuration;

namespace Engine.Dtd.Configuration
{
    /// <summary>
    /// Represents the location of an external entity known by its public identifier.
    /// </summary>
    public sealed class PublicElement : ConfigurationElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PublicElement"/> class.
        /// </summary>
        public PublicElement()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PublicElement"/> class.
        /// </summary>
        /// <param name="publicId">The public identifier of the entity.</param>
        /// <param name="uri">The location of the entity; a relative one is resolved against the URL of the DTD.</param>
        public PublicElement(String publicId, String uri)
        {
            this.PublicId = publicId;
            this.Uri = uri;
        }

        /// <summary>
        /// Gets or sets the public identifier of the entity.
        /// </summary>
        [ConfigurationProperty("publicId", IsKey = true, IsRequired = true)]
        public String PublicId
        {
            get { return (String)base["publicId"]; }
            set { base["publicId"] = value; }
        }

        /// <summary>
        /// Gets or sets the location of the entity.
        /// </summary>
        [ConfigurationProperty("uri", IsRequired = true)]
        public String Uri
        {
            get { return (String)base["uri"]; }
            set { base["uri"] = value; }
        }
    }
}
