/*
 * Holds one attribute as read from an element: a name, a qualified name and a value, fixed at
 * construction and exposed read-only.
 */
namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// An attribute of an element as read.
    /// </summary>
    public class SpcfXmlAttribute
    {
        private string mName;
        private string mQualifiedName;
        private string mValue;

        /// <summary>
        /// None of the arguments is checked, so any of the three may be null.
        /// </summary>
        public SpcfXmlAttribute(string name, string qualifiedName, string value)
        {
            mName = name;
            mQualifiedName = qualifiedName;
            mValue = value;
        }

        public string Name
        {
            get { return mName; }
        }

        public string QualifiedName
        {
            get { return mQualifiedName; }
        }

        public string Value
        {
            get { return mValue; }
        }
    }
}
