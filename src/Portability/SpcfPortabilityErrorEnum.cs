namespace Intuit.Spc.Foundations.Portability
{
    /// <summary>
    /// The error kinds of the portability modules, each with its own id.
    /// </summary>
    public sealed class SpcfPortabilityErrorEnum
    {
        public static readonly SpcfPortabilityErrorEnum XmlBinder = new SpcfPortabilityErrorEnum(1);

        private int mId;

        private SpcfPortabilityErrorEnum(int id)
        {
            mId = id;
        }

        public int Id
        {
            get { return mId; }
        }
    }
}
