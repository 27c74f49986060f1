using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// Receives the parts of a document, in document order, as a reader parses it.
    /// </summary>
    public interface ISpcfSaxHandler
    {
        void StartDocument();

        void EndDocument();

        /// <summary>
        /// An element starts: its namespace URI ("" when none), local name, qualified name and
        /// attributes, namespace declarations included.
        /// </summary>
        void StartElement(string uri, string name, string qName, SpcfList<SpcfXmlAttribute> attributes);

        void EndElement(string uri, string name, string qName);

        /// <summary>
        /// The text of an element, entities resolved.
        /// </summary>
        void ElementValue(string value);

        void ProcessingInstruction(string target, string data);
    }
}
