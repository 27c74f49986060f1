using System;

namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class SpcfStringUtil
    {
        /// <summary>
        /// Splits the text at each occurrence of the separator.
        /// </summary>
        public static string[] Split(string text, string separator)
        {
            return text.Split(new string[] { separator }, StringSplitOptions.None);
        }
    }
}
