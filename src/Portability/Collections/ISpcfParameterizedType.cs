using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.Portability.Collections
{
    /// <summary>
    /// A type that tells its own type parameters, such as a list's element type.
    /// </summary>
    public interface ISpcfParameterizedType
    {
        SpcfClass[] TypeParams { get; set; }
    }
}
