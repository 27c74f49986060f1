namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// Checks on the arguments of public calls.
    /// </summary>
    public static class SpcfParamValidator
    {
        /// <summary>
        /// Throws SpcfArgumentNullException naming the parameter when the value is null.
        /// </summary>
        public static void CheckIsNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new SpcfArgumentNullException(name);
            }
        }
    }
}
