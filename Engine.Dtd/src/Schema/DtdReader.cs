/*
 * Parses DTD markup one declaration at a time from a stack of entity texts, so that parameter
 * entity references can be expanded in place and popped when their text runs out. A caller calls
 * Read, which skips comments, entity references, '<!' openers and marked-section brackets until it
 * finds a declaration keyword, and records the declaration kind in ReadState. The caller then
 * calls the matching ReadEntity, ReadElementDeclaration, ReadAttributeDeclaration, ReadNotation or
 * ReadComment, which parses the body and normally leaves the reader on the closing '>'. The next
 * Read call moves past it. Parameter entity declarations are kept in ParameterEntities, where
 * later references look them up, and element and attribute names are added to the shared name
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Engine.Dtd.Schema;
using System.IO;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents an XML DTD syntax parser. This class cannot be inherited.
    /// </summary>
    sealed class DtdReader
    {
        /// <summary>
        /// Character that the entity reader reports once the current entity's text is used up;
        /// parsing code treats it as the cue to pop back to the enclosing entity.
        /// </summary>
        internal const Char EndOfFile = '\uFFFF';
        /// <summary>
        /// Marks a parameter entity reference such as '%name;' anywhere the parser accepts one.
        /// </summary>
        internal const Char EntityReference = '%';
        internal const Char CommentDelimiter = '-';

        /// <summary>
        /// Reader for the current entity text; EntityManager pushes and pops entity texts on it, so
        /// every parse step reads through this one field.
        /// </summary>
        private EntityReader entityReader;
        /// <summary>
        /// Used only when an external entity has to be loaded, in ResolveEntity.
        /// </summary>
        private EntityResolver entityResolver;
        /// <summary>
        /// Every element and attribute name goes through its Add method, and the returned DName is
        /// what gets stored in declarations, groups and exclusions.
        /// </summary>
        private DNameCollection nameCollection;

        /// <summary>
        /// Set by Read to the kind of declaration found, and read by ReadEntity to tell a parameter
        /// entity from a general one, so Read must run before the matching Read* method.
        /// </summary>
        public DtdReaderState ReadState { get; private set; }

        /// <summary>
        /// Filled by ReadEntity and consulted by every '%name;' reference; only the first
        /// declaration of a name is kept.
        /// </summary>
        public Dictionary<String, DEntity> ParameterEntities { get; private set; }

        public DtdReader(Entity entity, DNameCollection nameCollection, EntityResolver resolver)
        {
            Guard.ArgumentNotNull(entity, "entity");
            Guard.ArgumentNotNull(nameCollection, "nameCollection");

            this.entityReader = new EntityReader(entity);
            this.ParameterEntities = new Dictionary<String, DEntity>();
            this.nameCollection = nameCollection;
            this.entityResolver = resolver;
        }

        /// <summary>
        /// Moves one character forward and, if it lands on whitespace, skips to the next
        /// non-whitespace character, returning the character the reader now stands on. Read uses it
        /// to step past the '&gt;' that the previous declaration method left as the current
        /// character.
        /// </summary>
        private Char ReadChar()
        {
            this.entityReader.ReadChar();

            if(Char.IsWhiteSpace(this.entityReader.CurrentChar))
                return this.entityReader.SkipWhitespace();

            return this.entityReader.CurrentChar;
        }

        /// <summary>
        /// Returns false only when popping an entity at end of text leaves the reader at end of
        /// input. Any step that does not yet identify a declaration sets ReadStartEntity, which
        /// makes the do-while loop read on. Such steps are an expanded reference, '&lt;!', the end
        /// of an included entity, an INCLUDE opener or a section closer.
        /// </summary>
        public Boolean Read()
        {
            String name;
            Char ch;
            do
            {
                switch(this.ReadChar())
                {
                    // A top-level parameter entity reference: its text is pushed so the following
                    // Read iterations parse declarations from inside it. External entities are
                    // loaded through the resolver, and internal ones are pushed from their
                    // literal.
                    case '%':
                        // ReadChar left '%' as the current character, so this step moves onto the
                        // first character of the name.
                        this.entityReader.ReadChar();  //'%' skip
                        name = this.entityReader.ReadNameToken();
                        this.entityReader.ReadChar();  //';' skip
                        DEntity parameter;
                        if(!this.ParameterEntities.TryGetValue(name, out parameter))
                            throw new DtdException(String.Format("Reference to undefined parameter entity '{0}' was not found.", name), this.entityReader.Context());
                        DExternalEntity external = parameter as DExternalEntity;
                        EntityManager.PushEntity(this.entityReader, external == null ? new Entity(parameter.Name, parameter.Literal) : this.ResolveEntity(external));
                        this.ReadState = DtdReaderState.ReadStartEntity;
                        break;
                    // A '-' here is the first character of '--' after '<!'. The comment body is
                    // read later, when the caller calls ReadComment on seeing ReadComment.
                    case '-':
                        if(this.entityReader.ReadChar() == '-')
                            this.ReadState = DtdReaderState.ReadComment;
                        else
                            throw new DtdException("Invalid comment declaration.", this.entityReader.Context());
                        break;
                    // End of the current entity text: pop back to the enclosing entity and keep
                    // scanning there, unless nothing is left.
                    case DtdReader.EndOfFile:
                        EntityManager.PopEntity(this.entityReader);
                        if(this.entityReader.EndOfFile)
                        {
                            return false;
                        }
                        this.ReadState = DtdReaderState.ReadStartEntity;
                        break;
                    case '<':
                        if(this.entityReader.ReadChar() == '!')
                            this.ReadState = DtdReaderState.ReadStartEntity;
                        else
                            throw new DtdException("Invalid start declaration. Expecting declaration starting with '<!' or '<-'.", this.entityReader.Context());
                        break;
                    // Marked section such as '<![ %draft; [ ... ]]>'. Its keyword may come from a
                    // parameter entity, because ReadMarkedSectionName reads it with ReadName.
                    case '[':
                        switch(this.ReadMarkedSectionName())
                        {
                            // Included content is parsed as ordinary declarations; its closing
                            // ']]>' is later consumed by the ']' case.
                            case "INCLUDE":
                                if(this.entityReader.SkipWhitespace() == '[')
                                    this.ReadState = DtdReaderState.ReadStartEntity;
                                else
                                    throw new DtdException("Invalid character. Expecting '['.", this.entityReader.Context());
                                break;
                            // Ignored content is skipped up to ']]>' at once, and Read returns
                            // true with ReadIgnoreSection so the caller sees that a section was
                            // dropped.
                            case "IGNORE":
                                if(this.entityReader.SkipWhitespace() == '[')
                                {
                                    this.ReadState = DtdReaderState.ReadIgnoreSection;
                                    this.entityReader.ReadToEnd("Conditional Section", "]]>");
                                }
                                else
                                    throw new DtdException("Invalid character. Expecting '['.", this.entityReader.Context());
                                break;
                            default:
                                throw new DtdException("Unsupported marked section type. Expecting sections: 'INCLUDE', 'IGNORE'.", this.entityReader.Context());
                        }
                        break;
                    // Closing brackets of an INCLUDE section: everything up to '>' is skipped and
                    // scanning continues.
                    case ']':
                        this.entityReader.ReadToEnd("Conditional Section", ">");
                        this.ReadState = DtdReaderState.ReadStartEntity;
                        break;
                    default:
                        Debug.Assert(Char.IsLetter(this.entityReader.CurrentChar),
                            "Invalid character. Expecting letter character.");

                        // Keyword after '<!'. For ENTITY, a following '%' marks a parameter entity
                        // declaration; it is consumed here so ReadEntity starts at the entity
                        // name.
                        switch(this.entityReader.ReadNameToken())
                        {
                            case "ENTITY":
                                ch = this.entityReader.SkipWhitespace();
                                if(ch == '%')
                                {
                                    this.entityReader.ReadChar();
                                    this.ReadState = DtdReaderState.ReadParameterEntity;
                                }
                                else
                                    this.ReadState = DtdReaderState.ReadGeneralEntity;
                                break;
                            case "ELEMENT":
                                this.ReadState = DtdReaderState.ReadElement;
                                break;
                            case "ATTLIST":
                                this.ReadState = DtdReaderState.ReadAttributeDeclaration;
                                break;
                            case "NOTATION":
                                this.ReadState = DtdReaderState.ReadNotation;
                                break;
                            default:
                                throw new DtdException("Invalid token. Expecting tokens: 'ENTITY', 'ELEMENT' or 'ATTLIST'.", this.entityReader.Context());
                        }
                        break;
                }
            } while(this.ReadState == DtdReaderState.ReadStartEntity);

            return true;
        }

        /// <summary>
        /// Resolves an external DTD declaration to a system Uri.
        /// </summary>
        /// <param name="entity">The external entity to resolve.</param>
        /// <returns>An entity instance containing resolved entity literal.</returns>
        private Entity ResolveEntity(DExternalEntity entity)
        {
            // Builds an Entity from the resolver's base URL and whatever the resolver returns for
            // the public and system identifiers.
            try
            {
                return new Entity(entity.Name, this.entityResolver.BaseUrl, entityResolver.Resolve(entity.Public, entity.System));
            }
            catch(IOException)
            {
                // Both I/O failures and parse failures during resolution are rethrown as one
                // DtdException that names the entity and carries the reader's position.
                throw new DtdException(String.Format("Could not resolve an external entity '{0}'. {1}.", entity.Name, this.entityReader.Context()), this.entityReader.Context());
            }
            catch(DtdException)
            {
                throw new DtdException(String.Format("Could not resolve an external entity '{0}'. {1}.", entity.Name, this.entityReader.Context()), this.entityReader.Context());
            }
        }

        /// <summary>
        /// Handles a run of '-- ... --' comments inside a declaration, such as '&lt;!ENTITY x "y"
        /// -- note --&gt;'. Each iteration expects the current character to be '-'. The method
        /// returns the first non-whitespace character after the last comment.
        /// </summary>
        private Char ReadCommentDeclarations()
        {
            Char ch = this.entityReader.CurrentChar;
            while(ch == '-')
            {
                ch = this.ReadCommentDeclaration(true);
            }
            return ch;
        }

        /// <summary>
        /// With full set, the character after the current '-' must also be '-'. Callers pass false
        /// when they have already read both dashes themselves, as in the element declaration's '--'
        /// check. The text up to the closing '--' is then skipped.
        /// </summary>
        private Char ReadCommentDeclaration(Boolean full)
        {
            Char ch = this.entityReader.ReadChar();
            if (full && ch != '-')
                throw new DtdException(String.Format("Expecting comment delimiter '--' but found {0}", ch), this.entityReader.Context());
            this.entityReader.ReadToEnd("Markup Comment", "--");
            return this.entityReader.SkipWhitespace();
        }

        /// <summary>
        /// Reads a name, or a parameter entity reference whose literal stands for the name. For
        /// example, '%t;' with t declared as "CDATA" yields "CDATA". Only internal parameter
        /// entities can be used this way.
        /// </summary>
        String ReadName()
        {
            Char ch = this.entityReader.SkipWhitespace();
            if(ch == '%')
            {
                DEntity entity = this.GetParameterEntity();

                if(entity.External)
                    throw new NotSupportedException("External parameter entity resolution not supported.");

                return entity.Literal;
            }

            return this.entityReader.ReadPrefixNameToken();
        }

        /// <summary>
        /// Expects the current character to be '%'. The terminating ';' is optional and consumed
        /// only when present. An unknown name raises DtdException.
        /// </summary>
        DEntity GetParameterEntity()
        {
            this.entityReader.ReadChar(); // '%' skip

            String name = this.entityReader.ReadToken();

            if(this.entityReader.CurrentChar == ';')
                this.entityReader.ReadChar();

            DEntity entity = null;
            this.ParameterEntities.TryGetValue(name, out entity);

            if(entity == null)
                throw new DtdException(String.Format("Reference to undefined parameter entity '{0}' was not found.", name), this.entityReader.Context());

            return entity;
        }

        /// <summary>
        /// Parses a DTD notation entity.
        /// </summary>
        /// <returns>Instance of the parsed notation.</returns>
        public DNotation ReadNotation()
        {
            Char ch;
            this.entityReader.SkipWhitespace();
            DNotation notation = new DNotation { Name = this.entityReader.ReadNameToken() };

            ch = this.entityReader.SkipWhitespace();
            switch(this.entityReader.ReadNameToken())
            {
                case "PUBLIC":
                    this.entityReader.SkipWhitespace();
                    ch = this.entityReader.CurrentChar;
                    if(ch == '"' || ch == '\'')
                    {
                        notation.Public = this.entityReader.ReadLiteral(ch);
                        ch = this.entityReader.SkipWhitespace();
                    }
                    if(ch == '"' || ch == '\'')
                    {
                        notation.System = this.entityReader.ReadLiteral(ch);
                        ch = this.entityReader.SkipWhitespace();
                    }
                    break;
                case "SYSTEM":
                    this.entityReader.SkipWhitespace();
                    ch = this.entityReader.CurrentChar;
                    if(ch == '"' || ch == '\'')
                    {
                        notation.System = this.entityReader.ReadLiteral(ch);
                        ch = this.entityReader.SkipWhitespace();
                    }
                    break;
                default:
                    throw new DtdException("Invalid token. Expecting tokens: 'PUBLIC' or 'SYSTEM'.", this.entityReader.Context());
            }

            if(ch != '>')
                throw new DtdException(String.Format("Expecting end of NOTATION '>' but found '{0}'", ch), this.entityReader.Context());

            return notation;
        }

        /// <summary>
        /// Runs after Read has set ReadState to ReadParameterEntity or ReadGeneralEntity, and
        /// branches on that state. General entities are returned but not stored in
        /// ParameterEntities.
        /// </summary>
        public DEntity ReadEntity()
        {
            this.entityReader.SkipWhitespace();

            String name = this.entityReader.ReadNameToken();

            this.entityReader.SkipWhitespace();
            if(this.ReadState == DtdReaderState.ReadParameterEntity)
            {
                DEntity parameter = this.ReadParameterEntity(name);
                // When a parameter entity is declared twice, the declaration is still parsed so
                // the reader moves past it, but the first stored entity wins and is returned.
                if(this.ParameterEntities.ContainsKey(parameter.Name))
                {
                    return this.ParameterEntities[parameter.Name];
                }
                this.ParameterEntities[parameter.Name] = parameter;

                return parameter;
            }

            return this.ReadGeneralEntity(name);
        }

        /// <summary>
        /// Handles three forms. A quoted literal goes through the same path as a parameter entity,
        /// so it gets the SData literal type. A keyword accepted by TryParseLiteralType is followed
        /// by a literal of that type. Any other keyword, such as PUBLIC or SYSTEM, is taken as an
        /// external entity.
        /// </summary>
        private DEntity ReadGeneralEntity(String name)
        {
            // It's a general entity.
            Char quote = this.entityReader.CurrentChar;
            if(quote == '"' || quote == '\'')
                return this.ReadParameterEntity(name);

            DEntity entity = null;

            String token = this.entityReader.ReadNameToken();

            quote = this.entityReader.SkipWhitespace();

            LiteralType literalType;
            if(DEntity.TryParseLiteralType(token, out literalType))
            {
                entity = new DEntity {
                    Name = name,
                    Literal = this.entityReader.ReadLiteral(quote),
                    LiteralType = literalType
                };
            }

            else // EntityType.External
            {
                // ReadExternalEntity has already checked the closing '>', so this branch returns
                // before the trailing comment and '>' checks below.
                DExternalEntity externalEntity = this.ReadExternalEntity(name, token);

                // The data of an entity with a notation is not SGML text, so it is not read.
                if(externalEntity.Notation == null)
                {
                    // The external text is loaded at declaration time: the resolved entity is
                    // pushed, read to its end into Literal, and popped, so the reader returns to
                    // the declaration.
                    EntityManager.PushEntity(this.entityReader, this.ResolveEntity(externalEntity));

                    externalEntity.Literal = this.entityReader.ReadToEnd();

                    EntityManager.PopEntity(this.entityReader);
                }

                return externalEntity;
            }

            quote = this.entityReader.SkipWhitespace();
            if(quote == '-')
                quote = this.ReadCommentDeclarations();

            if(quote != '>')
                throw new DtdException(String.Format("Expecting end of entity declaration '>' but found '{0}'", quote), this.entityReader.Context());

            return entity;
        }

        /// <summary>
        /// A quoted value becomes an internal SData entity, which may be followed by declaration
        /// comments before '&gt;'. Anything else is read as a PUBLIC or SYSTEM external entity.
        /// </summary>
        private DEntity ReadParameterEntity(String name)
        {
            Char quote = this.entityReader.CurrentChar;

            DEntity entity = null;

            if(quote == '"' || quote == '\'')
            {
                entity = new DEntity {
                    Name = name,
                    Literal = this.entityReader.ReadLiteral(quote),
                    LiteralType = LiteralType.SData
                };
            }
            else
            {
                return this.ReadExternalEntity(name);
            }

            quote = this.entityReader.SkipWhitespace();
            if(quote == '-')
                quote = this.ReadCommentDeclarations();

            if(quote != '>')
                throw new DtdException(String.Format("Expecting end of entity declaration '>' but found '{0}'", quote), this.entityReader.Context());

            return entity;
        }

        /// <summary>
        /// Reads the PUBLIC or SYSTEM keyword first; the overload below does the rest.
        /// </summary>
        private DEntity ReadExternalEntity(String name)
        {
            this.entityReader.SkipWhitespace();
            return this.ReadExternalEntity(name, this.entityReader.ReadNameToken());
        }

        /// <summary>
        /// Parses identifiers and an optional notation. For example, 'SYSTEM "logo.gif" NDATA
        /// gif&gt;' sets System to "logo.gif" and Notation to "gif". The data keyword before the
        /// notation name is read but not kept.
        /// </summary>
        private DExternalEntity ReadExternalEntity(String name, String token)
        {
            Char quote;
            DExternalEntity entity = new DExternalEntity { External = true, Name = name, LiteralType = LiteralType.SData };

            quote = this.entityReader.SkipWhitespace();

            // Only the exact uppercase token PUBLIC makes the first literal a public identifier;
            // any other token makes it the system identifier.
            if(String.Equals(token, "PUBLIC", StringComparison.Ordinal))
            {
                entity.Public = this.entityReader.ReadLiteral(quote);
            }
            else
            {
                entity.System = this.entityReader.ReadLiteral(quote);
            }

            quote = this.entityReader.SkipWhitespace();
            // A second quoted literal, as in PUBLIC "pub" "sys", is the system identifier.
            if(quote == '"' || quote == '\'')
            {
                entity.System = this.entityReader.ReadLiteral(quote);
                quote = this.entityReader.SkipWhitespace();
            }
            if(Char.IsLetter(quote))
            {
                // NDATA, CDATA or SDATA and the notation of the data.
                this.entityReader.ReadNameToken();
                this.entityReader.SkipWhitespace();
                entity.Notation = this.entityReader.ReadNameToken();
                quote = this.entityReader.SkipWhitespace();
            }
            if(quote != '>')
                throw new DtdException(String.Format("Expecting end of entity declaration '>' but found '{0}'", quote), this.entityReader.Context());

            return entity;
        }

        /// <summary>
        /// Parses '&lt;!ELEMENT names [minimization] content [-(exclusions)] [+(inclusions)]&gt;',
        /// with comments allowed before the exclusions and inclusions. It returns one declaration
        /// per name, and all of them share the same content model instance.
        /// </summary>
        public IEnumerable<DElementDeclaration> ReadElementDeclaration()
        {
            this.entityReader.SkipWhitespace();

            // Either a single name or a group like '(a|b)'; parameter entities inside the group
            // are expanded.
            ICollection<DName> names = this.ReadNames();

            Char next = Char.ToUpperInvariant(this.entityReader.SkipWhitespace());
            Boolean start = false, end = false;
            // Tag minimization flags: 'O' means optional and '-' means required, in either letter
            // case. For example, '- O' gives StartTagOptional false and EndTagOptional true.
            if(next == 'O' || next == '-')
            {
                start = (next == 'O');

                this.entityReader.ReadChar();

                next = Char.ToUpperInvariant(this.entityReader.SkipWhitespace());
                if(next == 'O' || next == '-')
                {
                    end = (next == 'O');

                    next = this.entityReader.ReadChar();
                }
            }

            next = this.entityReader.SkipWhitespace();

            DContentModelType contentType;
            DModelGroups groups = this.ReadContentModel(out contentType);

            DContentModel model = new DContentModel(groups) { ContentType = contentType };
            next = this.entityReader.SkipWhitespace();

            // After the content model, a '-' opens either an exclusion group '-(x|y)' or, when a
            // second '-' follows, a comment.
            if(next == '-')
            {
                next = this.entityReader.ReadChar();
                if(next == '(')
                {
                    model.Exclusions = this.ReadNames();
                    next = this.entityReader.SkipWhitespace();
                }
                else if(next == '-')
                    next = this.ReadCommentDeclaration(false);
                else
                    throw new DtdException(String.Format("Invalid syntax at '{0}'", next), this.entityReader.Context());
            }

            if(next == '-')
                next = this.ReadCommentDeclarations();

            // '+(x|y)' lists the names allowed anywhere inside the element, stored as an
            // InclusionCollection tied to the model.
            if(next == '+')
            {
                next = this.entityReader.ReadChar();
                if(next != '(')
                    throw new DtdException(String.Format("Expecting inclusions name group but found '{0}' symbol.", next), this.entityReader.Context());

                model.Inclusions = new InclusionCollection(model, this.ReadNames());
                next = this.entityReader.SkipWhitespace();
            }

            if (next == '-')
                next = this.ReadCommentDeclarations();
            
            if(next != '>')
                throw new DtdException(String.Format("Expecting end of ELEMENT declaration '>' but found '{0}' symbol.", next), this.entityReader.Context());

            List<DElementDeclaration> elements = new List<DElementDeclaration>(names.Count);
            foreach(DName name in names)
                elements.Add(new DElementDeclaration(model)
                {
                    Name = name,
                    StartTagOptional = start,
                    EndTagOptional = end,
                });

            return elements;
        }

        /// <summary>
        /// Reads an enumerated attribute type. For example, '(yes | no)' yields ["YES", "NO"].
        /// Tokens are upper-cased with the invariant culture. A parameter entity in the group is
        /// pushed so its literal supplies more tokens, and it is popped when its text ends.
        /// </summary>
        private String[] ReadAttributeValues(Char ch)
        {
            ICollection<String> values = new List<String>();
            if(ch == '(')
            {
                this.entityReader.ReadChar();
                ch = this.entityReader.SkipWhitespace();
                while(ch != ')')
                {
                    values.Add(this.entityReader.ReadToken().ToUpperInvariant());

                    switch(this.entityReader.SkipWhitespace())
                    {
                        case '|':
                            this.entityReader.ReadChar();
                            ch = this.entityReader.SkipWhitespace();
                            break;
                        case DtdReader.EntityReference:
                            DEntity entity = this.GetParameterEntity();
                            EntityManager.PushEntity(this.entityReader, entity.Name, entity.Literal);
                            ch = this.entityReader.CurrentChar;
                            break;
                        case DtdReader.EndOfFile:
                            EntityManager.PopEntity(this.entityReader);
                            ch = this.entityReader.CurrentChar;
                            break;
                        default:
                            ch = this.entityReader.CurrentChar;
                            break;
                    }
                }
                // Moves past the closing ')'.
                this.entityReader.ReadChar();
            }
            else
                throw new DtdException("Expecting name group '('.", this.entityReader.Context());

            return values.ToArray();
        }

        /// <summary>
        /// Reads the name group after the NOTATION keyword, upper-cased. Separating '|' characters
        /// are optional here, and parameter entity references are not expanded.
        /// </summary>
        private String[] ReadNotationAttributeType(Char ch)
        {
            ICollection<String> values = new List<String>();
            if(ch == '(')
            {
                this.entityReader.ReadChar();
                ch = this.entityReader.SkipWhitespace();
                while(ch != ')')
                {
                    String val = this.entityReader.ReadNameToken();
                    val = val.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    values.Add(val);

                    ch = this.entityReader.SkipWhitespace();
                    if(ch == '|')
                        this.entityReader.ReadChar();

                    ch = this.entityReader.SkipWhitespace();
                }
                this.entityReader.ReadChar();
            }
            else
                throw new DtdException("Expecting name group '('.", this.entityReader.Context());

            return values.ToArray();
        }

        /// <summary>
        /// Returns one or more interned names. With '(' it reads a group separated by '|' or ',';
        /// otherwise it reads a single name token. The method is used for element names,
        /// exclusions, inclusions and ATTLIST targets.
        /// </summary>
        private ICollection<DName> ReadNames()
        {
            ICollection<DName> names = new List<DName>();

            Char ch = this.entityReader.CurrentChar;
            if(ch == '(')
            {
                this.entityReader.ReadChar();
                ch = this.entityReader.SkipWhitespace();
                while(ch != ')')
                {
                    ch = this.entityReader.SkipWhitespace();
                    if(ch == DtdReader.EntityReference)
                    {
                        DEntity entity = this.GetParameterEntity();
                        // The entity's literal is scanned for names, and any names it holds are
                        // added to the same list.
                        this.ReadEntityLiteral(entity, ref names);

                        ch = this.entityReader.CurrentChar;
                    }
                    else
                        names.Add(this.nameCollection.Add(this.entityReader.ReadNameToken()));

                    ch = this.entityReader.SkipWhitespace();
                    if(ch == '|' || ch == ',')
                        ch = this.entityReader.ReadChar();
                }
                this.entityReader.ReadChar();
            }
            else
                names.Add(this.nameCollection.Add(this.entityReader.ReadNameToken()));

            return names;
        }

        /// <summary>
        /// Pushes the entity's literal and collects every name in it until its end, ignoring '('
        /// and ')', the connectors '|', '&amp;' and ',' and the occurrence marks '?', '*' and '+'.
        /// It drops the '#' of '#PCDATA' and follows nested references recursively. For example, a
        /// literal "(a|b)*" adds a and b. The entity is popped at the end.
        /// </summary>
        internal void ReadEntityLiteral(DEntity entity, ref ICollection<DName> names)
        {
            EntityManager.PushEntity(this.entityReader, entity.Name, entity.Literal);

            Char ch = this.entityReader.SkipWhitespace();
            while(ch != DtdReader.EndOfFile)
            {
                if(ch == '(')
                    ch = this.entityReader.ReadChar();

                if(ch == DtdReader.EntityReference)
                    this.ReadEntityLiteral(this.GetParameterEntity(), ref names);
                else
                {
                    if(ch == '#')
                        this.entityReader.ReadChar();

                    names.Add(this.nameCollection.Add(this.entityReader.ReadNameToken()));
                }

                ch = this.entityReader.SkipWhitespace();
                if(ch == ')')
                    ch = this.entityReader.ReadChar();

                switch(ch)
                {
                    case '?':
                    case '*':
                    case '+':
                        this.entityReader.ReadChar();
                        ch = this.entityReader.SkipWhitespace();
                        if(ch == ')')
                            ch = this.entityReader.ReadChar();
                        break;
                }

                if(ch == '|' || ch == '&' || ch == ',')
                {
                    this.entityReader.ReadChar();
                    ch = this.entityReader.SkipWhitespace();
                }
            }

            EntityManager.PopEntity(this.entityReader);
        }

        /// <summary>
        /// Handles three forms. '(' starts a model group, parsed by the overload below. '%name;'
        /// wraps a model inside an entity, which is pushed, parsed and popped. Otherwise a
        /// declared-content keyword sets contentType.
        /// </summary>
        private DModelGroups ReadContentModel(out DContentModelType contentType)
        {
            contentType = DContentModelType.Default;

            DModelGroups model = null;
            Char ch = this.entityReader.CurrentChar;
            if(ch == '(')
            {
                this.entityReader.ReadChar();

                model = new DModelGroups();

                this.ReadContentModel(ref model);
            }
            else if(ch == DtdReader.EntityReference)
            {
                DEntity entity = this.GetParameterEntity();
                EntityManager.PushEntity(this.entityReader, entity.Name, entity.Literal);
                model = this.ReadContentModel(out contentType);
                EntityManager.PopEntity(this.entityReader);
            }
            else
            {
                // Default is what ParseContentModelType yields for a keyword it does not
                // recognise, so that case is reported as an invalid content model.
                contentType = DElementDeclaration.ParseContentModelType(this.ReadName());

                model = new DModelGroups();
                switch(contentType)
                {
                    case DContentModelType.Default:
                        throw new DtdException("Invalid content model. Expecting '(' or one of 'CDATA', 'RCDATA', 'EMPTY', 'ANY'.", this.entityReader.Context());
                    case DContentModelType.CData:
                        // CDATA content is modelled as a single CData element that may occur zero
                        // or more times. RCDATA, EMPTY and ANY get an empty group, and only
                        // contentType tells them apart.
                        model.Add(new DElement(DName.CData, DElementOccurrence.ZeroOrMore));
                        break;
                    case DContentModelType.RCData:
                        break;
                    case DContentModelType.Empty:
                        break;
                    case DContentModelType.Any:
                        break;
                    default:
                        throw new InvalidOperationException("Unknown the content type of a model.");
                }
            }

            return model;
        }

        /// <summary>
        /// Moves past '[' and any whitespace, then reads the keyword, which may be given through a
        /// parameter entity.
        /// </summary>
        private String ReadMarkedSectionName()
        {
            this.ReadChar();
            return this.ReadName();
        }

        /// <summary>
        /// Parses a DTD Comment declaration in the form '<! -- comment -- >'.
        /// </summary>
        public String ReadComment()
        {
             // Reads the comment body up to '-->'; it is meant to be called after Read reports
             // ReadComment.
             return this.entityReader.ReadToEnd("Comment", "-->");
        }

        /// <summary>
        /// The caller has consumed the outer '('. Each nested '(' pushes the current group on the
        /// stack and starts a new one. Its ')' records any occurrence mark, pops the parent and
        /// adds the finished group to it. For example, '((a|b)*,c)' gives a sequence holding an a|b
        /// group with ZeroOrMore occurrence, followed by c.
        /// </summary>
        private DModelGroups ReadContentModel(ref DModelGroups model)
        {
            Stack<DModelGroups> stack = null;
            Char ch;
            // The loop ends on a ')' only once a nested group has existed and all of them are
            // closed; in that case the outer ')' is handled after the loop. Without any nesting,
            // the ')' branch itself breaks out. The loop also ends at the end of the entity text.
            while(this.entityReader.SkipWhitespace() != ')' || stack == null || stack.Count > 0)
            {
                ch = this.entityReader.CurrentChar;
                if(ch == DtdReader.EndOfFile)
                {
                    break;
                }
                else if(ch == DtdReader.EntityReference)
                {
                    // A reference inside a group is expanded in place: its literal is parsed into
                    // the current group, then popped, and parsing continues in the outer text.
                    DEntity entity = this.GetParameterEntity();
                    EntityManager.PushEntity(this.entityReader, entity.Name, entity.Literal);
                    this.ReadContentModel(ref model);
                    EntityManager.PopEntity(this.entityReader);
                    ch = this.entityReader.SkipWhitespace();
                    if(ch == DtdReader.EndOfFile)
                    {
                        break;
                    }
                }

                if(ch == '(')
                {
                    if(stack == null)
                        stack = new Stack<DModelGroups>();

                    stack.Push(model);
                    model = new DModelGroups();

                    this.entityReader.ReadChar();
                }
                else if(ch == ')')
                {
                    ch = this.entityReader.ReadChar();
                    switch(ch)
                    {
                        case '*':
                        case '+':
                        case '?':
                            model.Occurrence = DElement.ParseOccurrence(ch);
                            ch = this.entityReader.ReadChar();
                            break;
                    }

                    // With no enclosing group left, this ')' closed the outer group, and its
                    // occurrence mark has just been applied to it.
                    if(stack == null || stack.Count == 0)
                    {
                        break;
                    }

                    DModelGroups parent = stack.Pop();
                    parent.Add(model);
                    model = parent;
                }
                else if ((ch == ',' || ch == '|' || ch == '&'))
                {
                    // Each connector overwrites the group's order type, so the last connector seen
                    // in a group decides it.
                    model.OrderType = DModelGroups.ParseGroupOrderType(ch);
                    this.entityReader.ReadChar();
                }
                else
                {
                    // Skips the '#' of '#PCDATA' so the keyword is read as a plain name.
                    if(ch == '#')
                        this.entityReader.ReadChar();

                    String name = this.entityReader.ReadNameToken();
                    ch = this.entityReader.CurrentChar;
                    switch(ch)
                    {
                        case '?':
                        case '+':
                        case '*':
                            model.Add(new DElement(this.nameCollection.Add(name), DElement.ParseOccurrence(ch)));
                            this.entityReader.ReadChar();
                            break;
                        default:
                            model.Add(new DElement(this.nameCollection.Add(name)));
                            break;
                    }
                }
            }

            // Reached when the loop condition ended on the outer ')' after nested groups. This
            // step consumes it and applies a trailing '*', '+' or '?' to the whole group.
            if(this.entityReader.CurrentChar == ')')
            {
                ch = this.entityReader.ReadChar();
                switch(ch)
                {
                    case '*':
                    case '+':
                    case '?':
                        model.Occurrence = DElement.ParseOccurrence(ch);
                        this.entityReader.ReadChar();
                        break;
                }
            }

            return model;
        }

        public DAttributeDeclaration ReadAttributeDeclaration()
        {
            // Moves past the ATTLIST keyword to the element name or name group.
            this.ReadChar();
            return new DAttributeDeclaration(this.ReadNames(), this.ReadAttributes('>'));
        }

        /// <summary>
        /// Reads attribute definitions until the terminator is the current character. A parameter
        /// entity pushed here is not popped here; its end is handled later, either here or in
        /// ReadAttribute. Comments between definitions are skipped.
        /// </summary>
        private IEnumerable<DAttribute> ReadAttributes(Char terminator)
        {
            ICollection<DAttribute> attributes = new List<DAttribute>();

            Char ch = this.entityReader.SkipWhitespace();
            while(ch != terminator)
            {
                switch(ch)
                {
                    case DtdReader.EntityReference:
                        DEntity entity = this.GetParameterEntity();
                        EntityManager.PushEntity(this.entityReader, entity.Name, entity.Literal);
                        ch = this.entityReader.SkipWhitespace();
                        break;
                    case DtdReader.CommentDelimiter:
                        ch = this.ReadCommentDeclarations();
                        break;
                    case DtdReader.EndOfFile:
                        EntityManager.PopEntity(this.entityReader);
                        ch = this.entityReader.SkipWhitespace();
                        break;
                    default:
                        attributes.Add(this.ReadAttribute(ref ch));
                        break;
                }
            }

            return attributes.ToArray();
        }

        private DAttribute ReadAttribute(ref Char ch)
        {
            // Reads the name, then the type, presence and default value. Before each part,
            // comments are skipped and an expanded entity that ended is popped, so a reference may
            // end in the middle of a definition. For example, 'align (left|right) #IMPLIED' gives
            // an enumeration with presence IMPLIED.
            DAttribute attribute = new DAttribute(this.nameCollection.Add(this.ReadName()));

            ch = this.entityReader.SkipWhitespace();
            if(ch == DtdReader.CommentDelimiter)
                ch = this.ReadCommentDeclarations();

            if(ch == DtdReader.EndOfFile)
            {
                EntityManager.PopEntity(this.entityReader);
                ch = this.entityReader.SkipWhitespace();
            }

            this.ReadAttributeType(ch, attribute);

            ch = this.entityReader.SkipWhitespace();
            if(ch == DtdReader.CommentDelimiter)
                ch = this.ReadCommentDeclarations();

            if(ch == DtdReader.EndOfFile)
            {
                EntityManager.PopEntity(this.entityReader);
                ch = this.entityReader.SkipWhitespace();
            }

            this.ReadAttributePresence(ch, attribute);

            ch = this.entityReader.SkipWhitespace();
            if(ch == DtdReader.CommentDelimiter)
                ch = this.ReadCommentDeclarations();

            if(ch == DtdReader.EndOfFile)
            {
                EntityManager.PopEntity(this.entityReader);
                ch = this.entityReader.SkipWhitespace();
            }

            this.ReadDefaultValue(ch, attribute);

            ch = this.entityReader.SkipWhitespace();
            if(ch == DtdReader.CommentDelimiter)
                ch = this.ReadCommentDeclarations();

            if(ch == DtdReader.EndOfFile)
            {
                EntityManager.PopEntity(this.entityReader);
                ch = this.entityReader.SkipWhitespace();
            }


            return attribute;
        }

        /// <summary>
        /// A parameter entity is expanded and its literal read as the type, then popped. '(' starts
        /// an enumeration. The keyword NOTATION, in any letter case, is followed by a name group.
        /// Any other keyword goes to ParseType.
        /// </summary>
        private void ReadAttributeType(Char ch, DAttribute attribute)
        {
            if(ch == DtdReader.EntityReference)
            {
                DEntity entity = this.GetParameterEntity();
                EntityManager.PushEntity(this.entityReader, entity.Name, entity.Literal);
                this.ReadAttributeType(this.entityReader.CurrentChar, attribute);
                EntityManager.PopEntity(this.entityReader);
            }
            else if(ch == '(')
            {
                attribute.Initialize(this.ReadAttributeValues(ch));
                attribute.AttributeType = DAttributeType.Enumeration;
            }
            else
            {
                String attributeType = this.ReadName();
                if(String.Equals(attributeType, "NOTATION", StringComparison.InvariantCultureIgnoreCase))
                {
                    ch = this.entityReader.SkipWhitespace();
                    attribute.Initialize(this.ReadNotationAttributeType(ch));
                    attribute.AttributeType = DAttributeType.Notation;
                }
                else
                    attribute.AttributeType = DAttribute.ParseType(attributeType);
            }
        }

        /// <summary>
        /// Only a '#' keyword such as '#REQUIRED' or '#FIXED' sets Presence; otherwise the value
        /// already on the attribute is left as it is.
        /// </summary>
        private void ReadAttributePresence(Char ch, DAttribute attribute)
        {
            if(ch == DtdReader.EntityReference)
            {
                DEntity entity = this.GetParameterEntity();
                EntityManager.PushEntity(this.entityReader, entity.Name, entity.Literal);
                this.ReadAttributePresence(this.entityReader.CurrentChar, attribute);
                EntityManager.PopEntity(this.entityReader);
            }
            else if(ch == '#')
            {
                this.entityReader.ReadChar();
                attribute.Presence = DAttribute.ParsePresence(this.entityReader.ReadNameToken());
            }
        }

        /// <summary>
        /// A default value is read only when presence is None or Fixed. A quoted value, an unquoted
        /// token, and a quoted parameter entity reference are all accepted.
        /// </summary>
        private void ReadDefaultValue(Char ch, DAttribute attribute)
        {
            if(attribute.Presence == DAttributePresence.None || attribute.Presence == DAttributePresence.Fixed)
            {
                if(ch == '\'' || ch == '"')
                {
                    // When the quoted value starts with '%', the reference is read up to ';', and
                    // the literal of that parameter entity becomes the default.
                    if(this.entityReader.PeekChar() == DtdReader.EntityReference)
                    {
                        this.entityReader.ReadChar();
                        String name = this.entityReader.ReadLiteral(';');
                        attribute.Default = this.ParameterEntities[name].Literal;
                        this.entityReader.ReadChar();
                    }
                    else attribute.Default = this.entityReader.ReadLiteral(ch);
                }
                else
                {
                    attribute.Default = this.entityReader.ReadToken();
                }
            }
        }
    }
}
