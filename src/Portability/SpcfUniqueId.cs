using System;

namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// A unique identifier, written as its text form.
    /// </summary>
    public class SpcfUniqueId
    {
        private string mId;

        internal SpcfUniqueId(string id)
        {
            mId = id;
        }

        /// <summary>
        /// Creates a new random identifier.
        /// </summary>
        public static SpcfUniqueId GenerateRandomUniqueId()
        {
            return new SpcfUniqueId(Guid.NewGuid().ToString());
        }

        public override string ToString()
        {
            return mId;
        }
    }
}
