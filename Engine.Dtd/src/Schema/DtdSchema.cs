using System;
using System.Collections.Generic;
using System.IO;
using Engine.Sgml;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents a DTD: its element, attribute list, entity and notation declarations.
    /// </summary>
    public sealed class DtdSchema
    {
        private Dictionary<DName, DElementDeclaration> elements;
        private Dictionary<DName, DAttributeDeclaration> attributes;
        private Dictionary<String, DEntity> entities;
        private Dictionary<String, DNotation> notations;

        private DtdSchema()
        {
            this.Names = new DNameCollection();
            this.elements = new Dictionary<DName, DElementDeclaration>();
            this.attributes = new Dictionary<DName, DAttributeDeclaration>();
            this.entities = new Dictionary<String, DEntity>(StringComparer.Ordinal);
            this.notations = new Dictionary<String, DNotation>(StringComparer.Ordinal);
        }

        /// <summary>
        /// Gets the name of the root element.
        /// </summary>
        public DName Name { get; private set; }

        /// <summary>
        /// Gets the names declared in the DTD.
        /// </summary>
        public DNameCollection Names { get; private set; }

        /// <summary>
        /// Gets the declaration of the root element.
        /// </summary>
        public DElementDeclaration RootDeclaration { get; private set; }

        /// <summary>
        /// Loads a DTD from the specified URL.
        /// </summary>
        /// <param name="url">The absolute URL of a file or a web resource.</param>
        /// <param name="rootName">The name of the root element.</param>
        /// <returns>The loaded DTD.</returns>
        /// <exception cref="DtdException">The DTD is malformed, an entity can not be resolved or the root element is not declared.</exception>
        public static DtdSchema Load(Uri url, String rootName)
        {
            Guard.ArgumentNotNull(url, "url");

            UrlResolver resolver = new UrlResolver();
            using(TextReader reader = resolver.GetEntity(url))
            {
                return Load(reader, resolver.ResolvedUrl, rootName);
            }
        }

        /// <summary>
        /// Loads a DTD from the specified reader.
        /// </summary>
        /// <param name="reader">The reader of the DTD.</param>
        /// <param name="baseUrl">The URL the relative identifiers of external entities are resolved against.</param>
        /// <param name="rootName">The name of the root element.</param>
        /// <returns>The loaded DTD.</returns>
        /// <exception cref="DtdException">The DTD is malformed, an entity can not be resolved or the root element is not declared.</exception>
        public static DtdSchema Load(TextReader reader, Uri baseUrl, String rootName)
        {
            Guard.ArgumentNotNull(reader, "reader");
            Guard.ArgumentNotNullOrEmpty(rootName, "rootName");

            DtdSchema schema = new DtdSchema();
            Entity entity = new Entity(baseUrl == null ? "DTD" : baseUrl.ToString(), baseUrl, reader);
            DtdReader dtdReader = new DtdReader(entity, schema.Names, new EntityResolver { BaseUrl = baseUrl });

            while(dtdReader.Read())
            {
                switch(dtdReader.ReadState)
                {
                    case DtdReaderState.ReadElement:
                        foreach(DElementDeclaration declaration in dtdReader.ReadElementDeclaration())
                        {
                            if(!schema.elements.ContainsKey(declaration.Name))
                                schema.elements.Add(declaration.Name, declaration);
                        }
                        break;
                    case DtdReaderState.ReadAttributeDeclaration:
                        DAttributeDeclaration attributeDeclaration = dtdReader.ReadAttributeDeclaration();
                        foreach(DName name in attributeDeclaration.Names)
                        {
                            if(!schema.attributes.ContainsKey(name))
                                schema.attributes.Add(name, attributeDeclaration);
                        }
                        break;
                    case DtdReaderState.ReadParameterEntity:
                        // The reader keeps the parameter entities itself.
                        dtdReader.ReadEntity();
                        break;
                    case DtdReaderState.ReadGeneralEntity:
                        DEntity generalEntity = dtdReader.ReadEntity();
                        if(!schema.entities.ContainsKey(generalEntity.Name))
                            schema.entities.Add(generalEntity.Name, generalEntity);
                        break;
                    case DtdReaderState.ReadNotation:
                        DNotation notation = dtdReader.ReadNotation();
                        if(!schema.notations.ContainsKey(notation.Name))
                            schema.notations.Add(notation.Name, notation);
                        break;
                    case DtdReaderState.ReadComment:
                        dtdReader.ReadComment();
                        break;
                }
            }

            schema.Initialize(rootName);
            return schema;
        }

        /// <summary>
        /// Joins the attribute lists to their elements, resolves the declarations of the elements
        /// named in the content models and finds the root declaration.
        /// </summary>
        private void Initialize(String rootName)
        {
            foreach(DElementDeclaration declaration in this.elements.Values)
            {
                this.Names.SetIgnoreCaseName(declaration.Name);

                DAttributeDeclaration attributeDeclaration;
                if(this.attributes.TryGetValue(declaration.Name, out attributeDeclaration))
                    declaration.Attributes = attributeDeclaration;

                foreach(DElement element in declaration.ContentModel.Groups)
                    element.Declaration = this.GetElementDeclaration(element.Name);
            }

            this.RootDeclaration = this.GetElementDeclaration(this.Names[rootName, true]);
            if(this.RootDeclaration == null)
                this.RootDeclaration = this.GetElementDeclaration(this.Names[rootName, false]);
            if(this.RootDeclaration == null)
                throw new DtdException(String.Format("The root element '{0}' is not declared in the DTD.", rootName));

            this.Name = this.RootDeclaration.Name;
        }

        /// <summary>
        /// Returns the declaration of the element with the specified name.
        /// </summary>
        /// <param name="name">A case-sensitive name of an element.</param>
        /// <returns>The declaration of the element or null if the element is not declared.</returns>
        public DElementDeclaration GetElementDeclaration(String name)
        {
            Guard.ArgumentNotNull(name, "name");

            return this.GetElementDeclaration(this.Names[name, true]);
        }

        internal DElementDeclaration GetElementDeclaration(DName name)
        {
            DElementDeclaration declaration = null;
            if(name != null)
                this.elements.TryGetValue(name, out declaration);
            return declaration;
        }

        /// <summary>
        /// Gets the general entity with the specified name.
        /// </summary>
        /// <param name="name">A case-sensitive name of an entity.</param>
        /// <param name="entity">The entity or null if it is not declared.</param>
        /// <returns>true if the entity is declared; otherwise, false.</returns>
        internal Boolean TryGetEntity(String name, out DEntity entity)
        {
            return this.entities.TryGetValue(name, out entity);
        }
    }
}
