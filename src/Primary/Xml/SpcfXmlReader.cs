using System.IO;
using System.Xml;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Io;

namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// Parses an XML document and hands it, part by part, to Settings.ContentHandler. The text
    /// between an element's children is handed on only when it is more than white space; an
    /// element with no children and an end tag of its own hands on its text even when empty.
    /// </summary>
    public abstract class SpcfXmlReader
    {
        private SpcfXmlReaderSettings mSettings = new SpcfXmlReaderSettings();

        public SpcfXmlReaderSettings Settings
        {
            get { return mSettings; }
        }

        /// <summary>
        /// Opens the document; throws SpcfIOException when it cannot be read.
        /// </summary>
        protected abstract TextReader OpenSource();

        /// <summary>
        /// Parses the document. Malformed XML raises SpcfInvalidXmlException.
        /// </summary>
        public virtual void Parse()
        {
            ISpcfSaxHandler handler = mSettings.ContentHandler;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.IgnoreComments = true;
            settings.CheckCharacters = false;
            using (TextReader source = OpenSource())
            using (XmlReader reader = XmlReader.Create(source, settings))
            {
                SpcfStringBuilder text = SpcfStringBuilder.CreateInstance();
                bool inLeaf = false;
                handler.StartDocument();
                while (Read(reader))
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            HandText(handler, text, false);
                            string uri = reader.NamespaceURI;
                            string name = reader.LocalName;
                            string qName = reader.Name;
                            bool empty = reader.IsEmptyElement;
                            SpcfArrayList<SpcfXmlAttribute> attributes = SpcfArrayList<object>.CreateInstance<SpcfXmlAttribute>();
                            while (reader.MoveToNextAttribute())
                            {
                                attributes.Add(new SpcfXmlAttribute(reader.Name, reader.Name, reader.Value));
                            }
                            handler.StartElement(uri, name, qName, attributes);
                            if (empty)
                            {
                                handler.EndElement(uri, name, qName);
                            }
                            inLeaf = !empty;
                            break;
                        case XmlNodeType.EndElement:
                            HandText(handler, text, inLeaf);
                            handler.EndElement(reader.NamespaceURI, reader.LocalName, reader.Name);
                            inLeaf = false;
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.Whitespace:
                        case XmlNodeType.SignificantWhitespace:
                            text.Append(reader.Value);
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            handler.ProcessingInstruction(reader.Name, reader.Value);
                            break;
                    }
                }
                handler.EndDocument();
            }
        }

        /// <summary>
        /// Hands on the gathered text, unless it is only white space outside a leaf element.
        /// </summary>
        private static void HandText(ISpcfSaxHandler handler, SpcfStringBuilder text, bool inLeaf)
        {
            string value = text.ToString();
            text.Length = 0;
            if (inLeaf || value.Trim(' ', '\t', '\r', '\n').Length > 0)
            {
                handler.ElementValue(value);
            }
        }

        private static bool Read(XmlReader reader)
        {
            try
            {
                return reader.Read();
            }
            catch (XmlException e)
            {
                throw new SpcfInvalidXmlException(e.Message, e);
            }
            catch (IOException e)
            {
                throw new SpcfIOException(e.Message, e);
            }
        }
    }
}
