namespace Intuit.Spc.Foundations.Portability.Collections
{
    /// <summary>
    /// A collection whose items keep their order and are reached by index.
    /// </summary>
    public abstract class SpcfList<T> : SpcfCollection<T>
    {
        public abstract T GetItem(int index);
    }
}
