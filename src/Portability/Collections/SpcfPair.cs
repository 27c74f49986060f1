namespace Intuit.Spc.Foundations.Portability.Collections
{
    /// <summary>
    /// A key and its value.
    /// </summary>
    public class SpcfPair<K, V>
    {
        public SpcfPair()
        {
        }

        public K KeyItem { get; set; }

        public V ValueItem { get; set; }
    }
}
