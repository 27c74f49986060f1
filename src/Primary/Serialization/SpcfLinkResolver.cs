namespace Intuit.Spc.Foundations.Primary.Serialization
{
	/// <summary>
	/// Maps objects to link strings and back. Only Resolve(object) is used when writing, where a
	/// null or empty result means no link.
	/// </summary>
	public interface ISpcfLinkResolver
	{
        /// <summary>
        /// XPath-type syntax link to element
        /// </summary>
        /// <param name="o">The object to resolve</param>
        /// 
        /// <returns>SpcfXlink for the passed in object</returns>
        string Resolve(object o);

        /// <summary>
        /// Link (xlink:href) to element
        /// </summary>
        /// <param name="xlink">The XPath-like link to resolve</param>
        /// 
        /// <returns>An object for the XPath-like string passed in</returns>
        object Resolve(string xlink);

        /// <summary>
        /// Link (xlink:href) to element
        /// </summary>
        /// <param name="xlink">The XPath-like link to resolve</param>
        /// <param name="objectResolver">ISpcfObjectResolver to use while trying to resolve</param>
        /// 
        /// <returns>An object for the XPath-like string passed in</returns>
        object Resolve(string xlink, ISpcfObjectResolver objectResolver);
	}
    
    /// <summary>
    /// This resolver is used to provide a link that represents the provided
    /// object. The link name will be serialized as an xlink:href value.
    /// </summary>
    public interface ISpcfObjectIdentityResolver
    {
        /// <summary>
        /// Returns the identity text for aObject.
        /// </summary>
        string ResolveIdentity(object aObject);
    }
}
