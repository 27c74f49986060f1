/*
 * Turns one serialization or deserialization request into a new SpcfXmlSerializationHandler or
 * SpcfXmlDeserializeHandler. Each handler receives the object resolver, identity resolver and data
 * injector stored through the write-only properties. Overloads that lack a namespace resolver
 * create a default one, and overloads with fewer options delegate to fuller ones. After argument
 * checks, each entry point checks a one-use flag inside a try and sets it in the finally block, so
 * an instance serves only one top-level call that gets past validation. Exceptions other than
 * SpcfXmlBinderException are wrapped in one, with the original kept as the inner exception.
 */
using System;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	/// <summary>
	/// Binder implementation to aid serialization and deserialization of
	/// objects to and from Xml, using an object-relational model.
	/// </summary>
	public class SpcfXmlBinderImpl : SpcfXmlBinder
	{
		/// <summary>
		/// The object id resolver.
		/// </summary>
		private ISpcfObjectIdentityResolver mIdResolver;

		/// <summary>
		/// The object resolver.
		/// </summary>
		private ISpcfObjectResolver mObjectResolver;

		/// <summary>
		/// The injector for injecting data into binder
		/// </summary>
		private ISpcfXmlBinderDataInjector mDataInjector;

		/// <summary>
		/// Flag indicating if this instance of the binder is valid
		/// for serialization or deserialization
		/// </summary>
		private bool mBinderInstanceInvalid;

		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj)
		{
			// The null checks run outside the try, so an argument failure throws without marking
			// the binder used, and the same instance can still be called again.
			SpcfParamValidator.CheckIsNotNull(writer, "writer");
			SpcfParamValidator.CheckIsNotNull (obj, "obj");

			try
			{
				// The flag check comes before delegating. The inner overload repeats the check,
				// and it still passes because the flag is set only in finally blocks, which run
				// after the inner work.
				CheckInvalidBinder();
				// The cast selects the ISpcfResolver overload for the null argument rather than
				// the ISpcfLinkResolver ones, and the null resolver is passed on to the handler.
				Serialize(writer, obj, (ISpcfResolver)null);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				// Binder exceptions were rethrown unchanged just above, which keeps their
				// messages, including the reuse error from CheckInvalidBinder. Anything else is
				// wrapped here with the original as the inner exception.
				throw new SpcfXmlBinderException("Trapped unhandled exception during serialization.", e);
			}

			finally
			{
				// This runs on success and failure alike, so every later Serialize or Deserialize
				// on this instance throws, even if this call failed.
				SetBinderInvalid();
			}
		}

		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj, ISpcfResolver resolver)
		{
			SpcfParamValidator.CheckIsNotNull(writer, "writer");
			SpcfParamValidator.CheckIsNotNull (obj, "obj");

			try
			{
				CheckInvalidBinder();
				// A new handler is built per call. It gets the object resolver at construction and
				// the identity resolver and injector as properties. It uses whatever values the
				// setters last stored, which may be null if a setter was never called.
				SpcfXmlSerializationHandler serializationHandler = new SpcfXmlSerializationHandler(mObjectResolver);
				serializationHandler.ObjectIdentityResolver = mIdResolver;
				serializationHandler.DataInjector = mDataInjector;
				// With no namespace resolver argument, a new default namespace resolver is created
				// for each call.
				serializationHandler.Serialize(writer, obj, resolver,
				                               SpcfXmlDefaultNamespaceResolver
				                               .CreateInstance());
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during serialization.", e);
			}

			finally
			{
				SetBinderInvalid();
			}
		}

		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj, 
		                               ISpcfResolver resolver, 
		                               ISpcfXmlNamespaceResolver namespaceResolver)
		{
			SpcfParamValidator.CheckIsNotNull(writer, "writer");
			SpcfParamValidator.CheckIsNotNull (obj, "obj");
			// Unlike the overloads above, this one requires a namespace resolver, while the
			// resolver argument itself may still be null.
			SpcfParamValidator.CheckIsNotNull (namespaceResolver, "namespaceResolver");

			try
			{
				CheckInvalidBinder();
				SpcfXmlSerializationHandler serializationHandler = new SpcfXmlSerializationHandler(mObjectResolver);
				serializationHandler.ObjectIdentityResolver = mIdResolver;
				serializationHandler.DataInjector = mDataInjector;
				serializationHandler.Serialize(writer, obj, resolver, namespaceResolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during serialization.", e);
			}

			finally
			{
				SetBinderInvalid();
			}
		}

		public override void Serialize(SpcfXmlWriter writer, Object obj, 
		                               ISpcfResolver resolver, 
		                               ISpcfXmlNamespaceResolver namespaceResolver, 
		                               bool cleanObjRefId)
		{
			SpcfParamValidator.CheckIsNotNull(writer, "writer");
			SpcfParamValidator.CheckIsNotNull (obj, "obj");
			SpcfParamValidator.CheckIsNotNull (namespaceResolver, "namespaceResolver");

			try
			{
				CheckInvalidBinder();
				SpcfXmlSerializationHandler serializationHandler = new SpcfXmlSerializationHandler(mObjectResolver);
				serializationHandler.ObjectIdentityResolver = mIdResolver;
				serializationHandler.DataInjector = mDataInjector;

				// When set, the object is serialized twice with the same handler: first into a
				// throwaway string-backed writer, then into the caller's writer. The first pass's
				// text is discarded and matters only through any state it leaves in the handler,
				// the resolvers or the injector.
				if (cleanObjRefId)
				{
					SpcfStringBuilder sb = SpcfStringBuilder.CreateInstance();
					SpcfXmlWriter tmpSpcfXmlWriter = SpcfXmlWriter.CreateInstance(sb);
					serializationHandler.Serialize(tmpSpcfXmlWriter, obj, resolver, namespaceResolver);

					if(mDataInjector != null)
					{
						// The injector is reset between passes so the second pass starts from its
						// reset state rather than where the first pass left it. With no injector
						// configured, this step is skipped.
						mDataInjector.Reset();
					}
				}
				// With cleanObjRefId false, this is the only pass and the caller's writer receives
				// the sole output.
				serializationHandler.Serialize(writer, obj, resolver, namespaceResolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during serialization.", e);
			}

			finally
			{
				SetBinderInvalid();
			}
		}

		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj, 
		                               ISpcfLinkResolver resolver)
		{
			SpcfParamValidator.CheckIsNotNull(writer, "writer");
			SpcfParamValidator.CheckIsNotNull (obj, "obj");

			try
			{
				CheckInvalidBinder();
				// The resolver's static type is ISpcfLinkResolver, so this reaches the linkRoot
				// overload with linkRoot false. That overload checks the flag again and marks the
				// binder used in its own finally.
				Serialize(writer, obj, resolver, false);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during serialization.", e);
			}

			finally
			{
				SetBinderInvalid();
			}
		}

		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj, 
		                               ISpcfLinkResolver resolver, 
		                               ISpcfXmlNamespaceResolver namespaceResolver)
		{
			// No validation or flag check happens here; the five-argument overload does both,
			// called with cleanObjRefId false.
			Serialize (writer, obj, resolver, namespaceResolver, false);
		}

		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj, 
		                               ISpcfLinkResolver resolver, 
		                               ISpcfXmlNamespaceResolver namespaceResolver, 
		                               bool cleanObjRefId)
		{
			SpcfParamValidator.CheckIsNotNull(writer, "writer");
			SpcfParamValidator.CheckIsNotNull (obj, "obj");
			SpcfParamValidator.CheckIsNotNull (namespaceResolver, "namespaceResolver");

			try
			{
				CheckInvalidBinder();
				// This reaches the six-argument linkRoot overload with linkRoot false and the
				// given cleanObjRefId. The flag is still clear at that point because no finally
				// has run yet.
				Serialize(writer, obj, resolver, false, namespaceResolver, cleanObjRefId);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during serialization.", e);
			}

			finally
			{
				SetBinderInvalid();
			}
		}
		
		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj, 
		                                ISpcfLinkResolver resolver, bool linkRoot)
		{
			SpcfParamValidator.CheckIsNotNull(writer, "writer");
			SpcfParamValidator.CheckIsNotNull (obj, "obj");

			try
			{
				CheckInvalidBinder();
				SpcfXmlSerializationHandler serializationHandler = new SpcfXmlSerializationHandler(mObjectResolver);
				serializationHandler.ObjectIdentityResolver = mIdResolver;
				serializationHandler.DataInjector = mDataInjector;
				// linkRoot is passed straight to the handler; this binder never reads it.
				serializationHandler.Serialize(writer, obj, resolver, linkRoot,
				                               SpcfXmlDefaultNamespaceResolver
				                               .CreateInstance());
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during serialization.", e);
			}

			finally
			{
				SetBinderInvalid();
			}
		}
		
		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj, 
		                               ISpcfLinkResolver resolver, bool linkRoot, 
		                               ISpcfXmlNamespaceResolver namespaceResolver)
		{
			// Delegates with cleanObjRefId false; the target performs the validation, the flag
			// check and the invalidation.
			Serialize (writer, obj, resolver, linkRoot, namespaceResolver, false);
		}
		
		/// <inheritdoc/>
		public override void Serialize(SpcfXmlWriter writer, Object obj, 
		                               ISpcfLinkResolver resolver, bool linkRoot, 
		                               ISpcfXmlNamespaceResolver namespaceResolver,
		                               bool cleanObjRefId)
		{
			SpcfParamValidator.CheckIsNotNull(writer, "writer");
			SpcfParamValidator.CheckIsNotNull (obj, "obj");
			SpcfParamValidator.CheckIsNotNull (namespaceResolver, "namespaceResolver");

			try
			{
				CheckInvalidBinder();
				SpcfXmlSerializationHandler serializationHandler = new SpcfXmlSerializationHandler(mObjectResolver);
				serializationHandler.ObjectIdentityResolver = mIdResolver;
				serializationHandler.DataInjector = mDataInjector;
				// Follows the same two-pass scheme as the ISpcfResolver variant above, with
				// linkRoot and the namespace resolver passed to both passes.
				if (cleanObjRefId)
				{
					SpcfStringBuilder sb = SpcfStringBuilder.CreateInstance();
					SpcfXmlWriter tmpSpcfXmlWriter = SpcfXmlWriter.CreateInstance(sb);
					serializationHandler.Serialize(tmpSpcfXmlWriter, obj, resolver, linkRoot,
				                               namespaceResolver);

					if(mDataInjector != null)
					{
						mDataInjector.Reset();
					}
				}
				serializationHandler.Serialize(writer, obj, resolver, linkRoot,
				                               namespaceResolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during serialization.", e);
			}

			finally
			{
				SetBinderInvalid();
			}
		}
		
		
		/// <inheritdoc/>
		public override Object Deserialize(SpcfXmlReader reader, ISpcfLinkResolver resolver)
		{			
			// Only the reader is checked; a null resolver reaches the handler unchanged.
			SpcfParamValidator.CheckIsNotNull(reader, "reader");
			try
			{				
				CheckInvalidBinder();
				// The reader goes to the handler's constructor along with a new default namespace
				// resolver and the object resolver. The injector and identity resolver are
				// assigned afterwards, before Deserialize is called.
				SpcfXmlDeserializeHandler deserializationHandler
					= new SpcfXmlDeserializeHandler(reader, 
					                                   SpcfXmlDefaultNamespaceResolver.CreateInstance(),
					                                   mObjectResolver);
				deserializationHandler.DataInjector = mDataInjector;
				deserializationHandler.ObjectIdentityResolver = mIdResolver;
				// The returned object comes straight from the handler, and the finally block still
				// marks the binder used after the return value is computed.
				return deserializationHandler.Deserialize(resolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during deserialization.", e);
			}			
			finally
			{
				SetBinderInvalid();
			}			
		}
		
		/// <inheritdoc/>
		public override Object Deserialize(SpcfXmlReader reader, SpcfClass classType, ISpcfLinkResolver resolver)
		{			
			// classType is not checked here and goes to the handler's constructor as given.
			SpcfParamValidator.CheckIsNotNull(reader, "reader");
			try
			{				
				CheckInvalidBinder();
				SpcfXmlDeserializeHandler deserializationHandler
					= new SpcfXmlDeserializeHandler(reader, classType,
					                                  SpcfXmlDefaultNamespaceResolver
					                                  .CreateInstance(),
					                                  mObjectResolver);
				deserializationHandler.DataInjector = mDataInjector;
				deserializationHandler.ObjectIdentityResolver = mIdResolver;
				return deserializationHandler.Deserialize(resolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during deserialization.", e);
			}			
			finally
			{
				SetBinderInvalid();
			}			
		}
		
		/// <inheritdoc/>
		public override Object Deserialize(SpcfXmlReader reader, 
		                                   ISpcfLinkResolver resolver, 
		                                   ISpcfXmlNamespaceResolver namespaceResolver)
		{			
			SpcfParamValidator.CheckIsNotNull(reader, "reader");
			// This overload and the others taking a namespace resolver require it rather than
			// creating a default one.
			SpcfParamValidator.CheckIsNotNull(namespaceResolver, "namespaceResolver");
			try
			{				
				CheckInvalidBinder();
				SpcfXmlDeserializeHandler deserializationHandler
					= new SpcfXmlDeserializeHandler(reader, namespaceResolver, mObjectResolver);
				deserializationHandler.DataInjector = mDataInjector;
				deserializationHandler.ObjectIdentityResolver = mIdResolver;
				return deserializationHandler.Deserialize(resolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during deserialization.", e);
			}			
			finally
			{
				SetBinderInvalid();
			}			
		}
		
		/// <inheritdoc/>
		public override Object Deserialize(SpcfXmlReader reader, SpcfClass classType, 
		                                   ISpcfLinkResolver resolver, 
		                                   ISpcfXmlNamespaceResolver namespaceResolver)
		{
			SpcfParamValidator.CheckIsNotNull(reader, "reader");
			SpcfParamValidator.CheckIsNotNull(namespaceResolver, "namespaceResolver");
			try
			{				
				CheckInvalidBinder();
				SpcfXmlDeserializeHandler deserializationHandler
					= new SpcfXmlDeserializeHandler(reader, classType, namespaceResolver, mObjectResolver);
				deserializationHandler.DataInjector = mDataInjector;
				deserializationHandler.ObjectIdentityResolver = mIdResolver;
				return deserializationHandler.Deserialize(resolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during deserialization.", e);
			}			
			finally
			{
				SetBinderInvalid();
			}			
		}

		/// <inheritdoc/>
		public override Object Deserialize(SpcfXmlReader reader, ISpcfResolver resolver)
		{			
			// Same flow as the ISpcfLinkResolver overload above. Only the resolver type differs,
			// and with it the handler's Deserialize overload that gets chosen.
			SpcfParamValidator.CheckIsNotNull(reader, "reader");
			try
			{				
				CheckInvalidBinder();
				SpcfXmlDeserializeHandler deserializationHandler
					= new SpcfXmlDeserializeHandler(reader, 
					                                   SpcfXmlDefaultNamespaceResolver.CreateInstance(),
					                                   mObjectResolver);
				deserializationHandler.DataInjector = mDataInjector;
				deserializationHandler.ObjectIdentityResolver = mIdResolver;
				return deserializationHandler.Deserialize(resolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during deserialization.", e);
			}			
			finally
			{
				SetBinderInvalid();
			}			
		}
		
		/// <inheritdoc/>
		public override Object Deserialize(SpcfXmlReader reader, SpcfClass classType, ISpcfResolver resolver)
		{			
			SpcfParamValidator.CheckIsNotNull(reader, "reader");
			try
			{				
				CheckInvalidBinder();
				SpcfXmlDeserializeHandler deserializationHandler
					= new SpcfXmlDeserializeHandler(reader, classType,
					                                  SpcfXmlDefaultNamespaceResolver
					                                  .CreateInstance(),
					                                  mObjectResolver);
				deserializationHandler.DataInjector = mDataInjector;
				deserializationHandler.ObjectIdentityResolver = mIdResolver;
				return deserializationHandler.Deserialize(resolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during deserialization.", e);
			}			
			finally
			{
				SetBinderInvalid();
			}			
		}
		
		/// <inheritdoc/>
		public override Object Deserialize(SpcfXmlReader reader, 
		                                   ISpcfResolver resolver, 
		                                   ISpcfXmlNamespaceResolver namespaceResolver)
		{			
			SpcfParamValidator.CheckIsNotNull(reader, "reader");
			SpcfParamValidator.CheckIsNotNull(namespaceResolver, "namespaceResolver");
			try
			{				
				CheckInvalidBinder();
				SpcfXmlDeserializeHandler deserializationHandler
					= new SpcfXmlDeserializeHandler(reader, namespaceResolver, mObjectResolver);
				deserializationHandler.DataInjector = mDataInjector;
				deserializationHandler.ObjectIdentityResolver = mIdResolver;
				return deserializationHandler.Deserialize(resolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during deserialization.", e);
			}			
			finally
			{
				SetBinderInvalid();
			}			
		}
		
		/// <inheritdoc/>
		public override Object Deserialize(SpcfXmlReader reader, SpcfClass classType, 
		                                   ISpcfResolver resolver, 
		                                   ISpcfXmlNamespaceResolver namespaceResolver)
		{
			SpcfParamValidator.CheckIsNotNull(reader, "reader");
			SpcfParamValidator.CheckIsNotNull(namespaceResolver, "namespaceResolver");
			try
			{				
				CheckInvalidBinder();
				SpcfXmlDeserializeHandler deserializationHandler
					= new SpcfXmlDeserializeHandler(reader, classType, namespaceResolver, mObjectResolver);
				deserializationHandler.DataInjector = mDataInjector;
				deserializationHandler.ObjectIdentityResolver = mIdResolver;
				return deserializationHandler.Deserialize(resolver);
			}
			catch (SpcfXmlBinderException)
			{ throw; }
			catch (Exception e)
			{
				throw new SpcfXmlBinderException("Trapped unhandled exception during deserialization.", e);
			}			
			finally
			{
				SetBinderInvalid();
			}			
		}
		
		/// <summary>
		/// Throws a SpcfXmlBinderException, which the callers' first catch rethrows unwrapped, so a
		/// reused binder reports this message rather than the generic wrapper text.
		/// </summary>
		private void CheckInvalidBinder()
		{
			if(mBinderInstanceInvalid)
			{
				throw new SpcfXmlBinderException("A new "
				    + "instance of SpcfXmlBinder must be created "
				    + "to serialize/deserialize again");
			}
		}
		
		/// <summary>
		/// The flag is only ever set, never cleared, since no member resets it; a used instance
		/// stays unusable.
		/// </summary>
		private void SetBinderInvalid()
		{
			mBinderInstanceInvalid = true;
		}
		
		/// <inheritdoc/>
		public override ISpcfObjectIdentityResolver ObjectIdentityResolver
		{
			// Write-only. The value is read when a handler is built, so set it before the single
			// Serialize or Deserialize call. The setters do not check the one-use flag.
			set
			{
				this.mIdResolver = value;
			}
		}
		
		/// <inheritdoc/>
		public override ISpcfObjectResolver ObjectResolver
		{
			// Passed to each handler's constructor rather than assigned as a property.
			set
			{
				this.mObjectResolver = value;
			}
		}


		/// <inheritdoc/>
		public override ISpcfXmlBinderDataInjector DataInjector
		{
			// When cleanObjRefId is true, this injector is also reset between the two
			// serialization passes.
			set
			{
				this.mDataInjector = value;
			}
		}
	}
}
