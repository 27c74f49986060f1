/*
 * Declares the callbacks a node state receives while XML is read: an element's start with its URI,
 * names and attributes, its end, and text content.
 */
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
    public interface ISpcfXmlNodeState
    {
        void HandleBegin(
            string uri,
            string name,
            string qName,
            SpcfList<SpcfXmlAttribute> attributes
            );

        void HandleEnd(string uri, string name, string qName);

        void HandleContent(string content);
    }
}
