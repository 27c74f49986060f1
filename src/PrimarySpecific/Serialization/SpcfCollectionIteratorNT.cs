/*
 * Gives one forward-only cursor over any object that can be walked: either a .NET IEnumerable or
 * an object with a readable "Iterator" property that returns an IEnumerator. The enumerator is
 * fetched once, at construction. Each read of Next advances it, and after the last item Next
 * returns null and sets the end flag. A null element and the end of the list both read as null, so
 * callers must check EndOfList after reading Next.
 */
using System;
using System.Collections;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	public class SpcfCollectionIteratorNT
	{
	  public SpcfCollectionIteratorNT(object iterable)
	  {
		// An object that is neither kind of collection makes the constructor throw
		// SpcfXmlBinderException.
		it = GetIterator(iterable);
	  }

	  public object Next
	  {
		  get
		  {
			// Each read of this property moves the cursor, so reading it twice skips an item.
			if (it.MoveNext())
			{
			  return it.Current;
			}
			else
			{
			  atEndOfList = true;
			  return null;
			}
		  }
	  }

	  public bool EndOfList()
	  {
		return atEndOfList;
	  }

	  private IEnumerator GetIterator(object iterable)
	  {
		IEnumerator iterator = null;
		SpcfClass itType = SpcfClass.CreateInstance(iterable.GetType());
		// The runtime type is tested, not the declared type, so any IEnumerable subclass takes the
		// plain enumerator path.
		bool isDotNetCollection = typeof(IEnumerable).IsAssignableFrom(itType.EncapsulatedType);
		if (isDotNetCollection)
		{
		  IEnumerable cp = (IEnumerable)iterable;
		  iterator = cp.GetEnumerator();
		}
		else
		{
		  try
		  {
			// A lookup failure reported as SpcfClassNoSuchMethodException is rethrown below as a
			// binder exception that names the type.
			SpcfProperty property = itType.GetProperty("Iterator");
			if (property.CanRead())
			{
			  SpcfMethod iteratorGetter = property.GetGetMethod(false);
			  // The getter's return type is checked before the getter is invoked, so a
			  // non-enumerator property gives a binder exception rather than a cast failure.
			  if (typeof(IEnumerator).IsAssignableFrom(iteratorGetter.ReturnType.EncapsulatedType))
			  {
				iterator = (IEnumerator)iteratorGetter.Invoke(iterable, new object[0]);
			  }
			  else
			  {
				throw new Primary.Serialization.SpcfXmlBinderException("Object is not a collection or does not provide an iterator: " + itType.FullName);
			  }
			}
		  }
		  catch (SpcfClassNoSuchMethodException e)
		  {
			throw new Primary.Serialization.SpcfXmlBinderException("Object is not a collection or does not provide an iterator: " + itType.FullName, e);
		  }
		}
		return iterator;
	  }

	  private IEnumerator it;
	  /// <summary>
	  /// Stays false until Next runs past the last item, and is never reset afterwards.
	  /// </summary>
	  private bool atEndOfList;

	}

}
