namespace Intuit.Spc.Foundations.Portability.Collections
{
    /// <summary>
    /// Walks the items of a collection once.
    /// </summary>
    public interface ISpcfIterator<T>
    {
        bool HasNext();

        T Next();
    }
}
