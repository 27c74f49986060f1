using System.IO;
using System.Text;
using Intuit.Spc.Foundations.Portability;

namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// Writes an XML document into a file; the file holds the whole document once the root
    /// element is closed.
    /// </summary>
    public class SpcfXmlFileWriter : SpcfXmlWriter
    {
        private string mPath;

        public SpcfXmlFileWriter(string path)
            : base(SpcfStringBuilder.CreateInstance())
        {
            mPath = path;
        }

        protected override void DocumentCompleted(SpcfStringBuilder document)
        {
            File.WriteAllText(mPath, document.ToString(), new UTF8Encoding(false));
        }
    }
}
