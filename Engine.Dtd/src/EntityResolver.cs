/*
 * Locates and opens the text of external entities and decodes numeric character references for the
 * DTD reader. Resolve turns a public identifier into a URL through the configured catalog, or else
 * uses the system identifier, resolving either against BaseUrl, and opens the result with
 * UrlResolver. ResolveCharacterReference consumes the digits of a reference from an EntityReader
 * and maps codes 0x80 to 0x9F through a fixed table.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using Engine.Dtd.Configuration;
using Engine.Dtd.Schema;
using Engine.Sgml;

namespace Engine.Dtd
{
    class EntityResolver
    {   
        /// <summary>
        /// Gets or sets the URL the relative identifiers of external entities are resolved against.
        /// </summary>
        public Uri BaseUrl { get; set; }

        /// <summary>
        /// Opens the text of an external entity. The public identifier is looked up in the
        /// "catalog" section of the application configuration first; when the catalog does not
        /// know it, the system identifier is opened.
        /// </summary>
        /// <param name="publicId">The public identifier of the entity or null.</param>
        /// <param name="systemId">The system identifier of the entity or null.</param>
        /// <returns>A reader of the text of the entity.</returns>
        /// <exception cref="DtdException">The entity can not be located or downloaded.</exception>
        public TextReader Resolve(String publicId, String systemId)
        {
            // url stays null unless the "catalog" section exists, is an EntityCatalogSection and
            // lists publicId; a catalog hit takes precedence over systemId.
            Uri url = null;
            if(publicId != null)
            {
                EntityCatalogSection catalog = ConfigurationManager.GetSection("catalog") as EntityCatalogSection;
                if(catalog != null)
                {
                    PublicElement element = catalog.PublicEntities[publicId];
                    if(element != null)
                        url = UrlResolver.ResolveUrl(this.BaseUrl, element.Uri);
                }
            }

            if(url == null)
            {
                // Reached when the catalog gave no URL, so the system identifier is the only
                // remaining way to locate the entity.
                if(systemId == null)
                    throw new DtdException(String.Format("The public identifier '{0}' is not in the entity catalog.", publicId));
                url = UrlResolver.ResolveUrl(this.BaseUrl, systemId);
            }

            // Only a WebException is turned into a DtdException; any other failure while opening
            // the URL propagates unchanged.
            try
            {
                return new UrlResolver().GetEntity(url);
            }
            catch(WebException e)
            {
                throw new DtdException(String.Format("Could not download '{0}'. {1}", url, e.Message));
            }
        }

        /// <summary>
        /// The reader must be on the character before 'x' or the first digit. Returns false when no
        /// digit is read or the value exceeds 65535. For "x41;", n goes 4, then 65, the ';' is
        /// consumed and ch becomes 'A'.
        /// </summary>
        public Boolean ResolveCharacterReference(EntityReader reader, out Char ch)
        {
            Int32 n = 0;
            Int32 digits = 0;

            ch = reader.ReadChar();
            if(ch == 'x')
            {
                ch = reader.ReadChar();
                while(ch != DtdReader.EndOfFile && ch != ';')
                {
                    Int32 h = 0;

                    if(ch >= '0' && ch <= '9')
                        h = ch - '0';
                    else if(ch >= 'a' && ch <= 'f')
                        h = ch - 'a' + 10;
                    else if(ch >= 'A' && ch <= 'F')
                        h = ch - 'A' + 10;
                    else
                    {
                        // A non-hex character ends the number without an error; if digits were
                        // read, the reference still converts and the reader stays on that
                        // character.
                        break;
                    }

                    n = n * 16 + h;
                    digits++;
                    // Checked after each digit, so "x10000" fails on its fifth digit: 0x1000 * 16
                    // + 0 = 65536.
                    if(n < 0 || n > 65535)
                        return false;

                    ch = reader.ReadChar();
                }
            }
            else
            {
                while(ch != DtdReader.EndOfFile && ch != ';')
                {
                    if(ch >= '0' && ch <= '9')
                    {
                        n = n * 10 + (ch - '0');
                        digits++;
                        if(n < 0 || n > 65535)
                            return false;
                    }
                    else
                    {
                        break;
                    }

                    ch = reader.ReadChar();
                }
            }
            if(ch == 0)
                throw new DtdException(String.Format("Premature {0} parsing entity reference.", ch), reader.Context());

            if(digits == 0)
                return false;

            // Only a terminating ';' is consumed; any other stopping character stays current for
            // the caller.
            if(ch == ';')
                reader.ReadChar();

            // For example, decimal "150" gives n = 0x96, so ch comes from
            // ControlCharactersMap[0x16]. Values outside 0x80 to 0x9F, such as 0x7F or 0xA0, are
            // converted directly.
            if(n >= 0x80 & n <= 0x9f)
                ch = Convert.ToChar(ControlCharactersMap[n - 0x80]);
            else
               ch = Convert.ToChar(n);

            return true;
        }

        /// <summary>
        /// 32 entries, one for each code from 0x80 to 0x9F in order, indexed by n - 0x80; a few
        /// entries equal their own code.
        /// </summary>
        private static Int32[] ControlCharactersMap =
        {
            0x20AC,
            0x81,
            0x201A,
            0x0192,
            0x201E,
            0x2026,
            0x2020,
            0x2021,
            0x02c6,
            0x2030,
            0x0160,
            0x2039,
            0x0152,
            0x8d,
            0x017d,
            0x8f,
            0x90,
            0x2018,
            0x2019,
            0x201C,
            0x201D,
            0x2022,
            0x2013,
            0x2014,
            0x02dc,
            0x2122,
            0x0161,
            0x203A,
            0x0153,
            0x9d,
            0x017e,
            0x0178
        };
    }
}
