using System.Text;

namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// A mutable string buffer.
    /// </summary>
    public class SpcfStringBuilder
    {
        private StringBuilder mBuilder;

        private SpcfStringBuilder(string text)
        {
            mBuilder = new StringBuilder(text);
        }

        /// <summary>
        /// Creates an empty builder.
        /// </summary>
        public static SpcfStringBuilder CreateInstance()
        {
            return new SpcfStringBuilder("");
        }

        /// <summary>
        /// Creates a builder holding the given text.
        /// </summary>
        public static SpcfStringBuilder CreateInstance(string text)
        {
            return new SpcfStringBuilder(text);
        }

        public SpcfStringBuilder Append(string text)
        {
            mBuilder.Append(text);
            return this;
        }

        public SpcfStringBuilder Append(int value)
        {
            mBuilder.Append(value);
            return this;
        }

        public SpcfStringBuilder Append(char value)
        {
            mBuilder.Append(value);
            return this;
        }

        /// <summary>
        /// The number of characters held; setting 0 clears the builder.
        /// </summary>
        public int Length
        {
            get { return mBuilder.Length; }
            set { mBuilder.Length = value; }
        }

        public override string ToString()
        {
            return mBuilder.ToString();
        }
    }
}
