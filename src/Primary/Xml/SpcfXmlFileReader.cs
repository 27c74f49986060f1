/*
 * Gives the base SpcfXmlReader its text source by opening the file at the path given at
 * construction.
 */
using System;
using System.IO;
using Intuit.Spc.Foundations.Portability.Io;

namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// Reads an XML document from a file.
    /// </summary>
    public class SpcfXmlFileReader : SpcfXmlReader
    {
        private string mPath;

        /// <summary>
        /// Only stores the path; the file is first opened when OpenSource runs.
        /// </summary>
        public SpcfXmlFileReader(string path)
        {
            mPath = path;
        }

        protected override TextReader OpenSource()
        {
            try
            {
                // I/O and permission failures are rethrown as SpcfIOException, with the path in
                // the message and the original error as the inner exception. The error tests
                // expect a missing file to reach the caller wrapped once more in
                // SpcfXmlBinderException.
                return new StreamReader(mPath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new SpcfIOException("Cannot read " + mPath + ": " + e.Message, e);
            }
        }
    }
}
