namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// Facts about the platform the code runs on.
    /// </summary>
    public static class SpcfSystem
    {
        /// <summary>
        /// False: this build runs on .NET.
        /// </summary>
        public static bool IsJavaPlatform()
        {
            return false;
        }
    }
}
