namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// How a reader parses: the handler it hands the document to.
    /// </summary>
    public class SpcfXmlReaderSettings
    {
        private ISpcfSaxHandler mContentHandler;

        public ISpcfSaxHandler ContentHandler
        {
            get { return mContentHandler; }
            set { mContentHandler = value; }
        }
    }
}
