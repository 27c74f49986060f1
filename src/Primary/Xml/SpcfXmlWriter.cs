using System.Collections.Generic;
using Intuit.Spc.Foundations.Portability;

namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// Writes an XML document into a string builder. A start tag stays open until content, a
    /// child or the end tag comes, so attributes can follow WriteStartElement.
    /// </summary>
    public class SpcfXmlWriter
    {
        private SpcfStringBuilder mBuilder;
        private Stack<string> mOpenElements = new Stack<string>();
        private bool mStartTagOpen;

        protected SpcfXmlWriter(SpcfStringBuilder builder)
        {
            mBuilder = builder;
        }

        /// <summary>
        /// Creates a writer that appends the document to the builder.
        /// </summary>
        public static SpcfXmlWriter CreateInstance(SpcfStringBuilder builder)
        {
            return new SpcfXmlWriter(builder);
        }

        public virtual void WriteStartElement(string name)
        {
            CloseStartTag();
            mBuilder.Append('<').Append(name);
            mOpenElements.Push(name);
            mStartTagOpen = true;
        }

        /// <summary>
        /// Writes prefix:name and declares the prefix for the namespace on the element.
        /// </summary>
        public virtual void WriteStartElement(string name, string namespaceUri, string prefix)
        {
            WriteStartElement(prefix + ":" + name);
            ForceNSFragment(namespaceUri, prefix);
        }

        /// <summary>
        /// Adds an attribute to the start tag just written.
        /// </summary>
        public virtual void WriteAttributeString(string qualifiedName, string value)
        {
            mBuilder.Append(' ').Append(qualifiedName).Append("=\"");
            Escape(value, true);
            mBuilder.Append('"');
        }

        /// <summary>
        /// Declares the prefix for the namespace on the start tag just written.
        /// </summary>
        public virtual void ForceNSFragment(string uri, string prefix)
        {
            WriteAttributeString("xmlns:" + prefix, uri);
        }

        /// <summary>
        /// Writes text, escaping markup.
        /// </summary>
        public virtual void WriteString(string text)
        {
            CloseStartTag();
            Escape(text, false);
        }

        /// <summary>
        /// Writes the text as it is given.
        /// </summary>
        public virtual void WriteRaw(string text)
        {
            CloseStartTag();
            mBuilder.Append(text);
        }

        public virtual void WriteEndElement()
        {
            string name = mOpenElements.Pop();
            if (mStartTagOpen)
            {
                mBuilder.Append("/>");
                mStartTagOpen = false;
            }
            else
            {
                mBuilder.Append("</").Append(name).Append('>');
            }
            if (mOpenElements.Count == 0)
            {
                DocumentCompleted(mBuilder);
            }
        }

        /// <summary>
        /// Called once the root element is closed, with the whole document.
        /// </summary>
        protected virtual void DocumentCompleted(SpcfStringBuilder document)
        {
        }

        private void CloseStartTag()
        {
            if (mStartTagOpen)
            {
                mBuilder.Append('>');
                mStartTagOpen = false;
            }
        }

        /// <summary>
        /// Escapes markup, and writes as character references the characters that a reader would
        /// otherwise normalize away.
        /// </summary>
        private void Escape(string text, bool inAttribute)
        {
            foreach (char c in text)
            {
                switch (c)
                {
                    case '&': mBuilder.Append("&amp;"); break;
                    case '<': mBuilder.Append("&lt;"); break;
                    case '>': mBuilder.Append("&gt;"); break;
                    case '"': mBuilder.Append(inAttribute ? "&quot;" : "\""); break;
                    default:
                        if (c < ' ' && (inAttribute || (c != '\n' && c != '\t')))
                        {
                            mBuilder.Append("&#").Append((int)c).Append(';');
                        }
                        else
                        {
                            mBuilder.Append(c);
                        }
                        break;
                }
            }
        }
    }
}
