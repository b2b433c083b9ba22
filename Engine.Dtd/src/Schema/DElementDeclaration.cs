using System;
using System.Diagnostics;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents an element declaration of a DTD.
    /// </summary>
    [DebuggerDisplay("{Name} {ContentModel}")]
    public sealed class DElementDeclaration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DElementDeclaration"/> class.
        /// </summary>
        /// <param name="contentModel">The content model of the element.</param>
        public DElementDeclaration(DContentModel contentModel)
        {
            Guard.ArgumentNotNull(contentModel, "contentModel");

            this.ContentModel = contentModel;
        }

        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        public DName Name { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the start tag of the element may be omitted.
        /// </summary>
        public Boolean StartTagOptional { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the end tag of the element may be omitted.
        /// </summary>
        public Boolean EndTagOptional { get; internal set; }

        /// <summary>
        /// Gets the content model of the element.
        /// </summary>
        public DContentModel ContentModel { get; private set; }

        /// <summary>
        /// Gets the attribute list declared for the element; null when there is none.
        /// </summary>
        public DAttributeDeclaration Attributes { get; internal set; }

        /// <summary>
        /// Gets the type of the element.
        /// </summary>
        public DElementType ElementType
        {
            get
            {
                if(this.ContentModel.ContentType == DContentModelType.Empty)
                    return DElementType.Empty;
                return DElementType.Default;
            }
        }

        /// <summary>
        /// Parses the declared content keyword of an element.
        /// </summary>
        /// <param name="contentType">A keyword 'CDATA', 'RCDATA', 'EMPTY' or 'ANY'.</param>
        /// <returns>The content type of the keyword; <see cref="DContentModelType.Default"/> for any other string.</returns>
        public static DContentModelType ParseContentModelType(String contentType)
        {
            switch(contentType)
            {
                case "CDATA":
                    return DContentModelType.CData;
                case "RCDATA":
                    return DContentModelType.RCData;
                case "EMPTY":
                    return DContentModelType.Empty;
                case "ANY":
                    return DContentModelType.Any;
                default:
                    return DContentModelType.Default;
            }
        }
    }
}
