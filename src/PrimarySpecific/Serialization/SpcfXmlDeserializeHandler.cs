/*
 * Turns an XML stream into an object by acting as the SAX content handler for an SpcfXmlReader and
 * passing each parser event to the node state on top of a stack. Deserialize registers the handler
 * with the reader, seeds the stack with a begin state built from the optional specified type, runs
 * Parse, and then pops the remaining state, which must be an end state holding the result.
 * PushState and PopState expose that stack alongside the resolvers and injector that the context
 * interface provides. Null-argument, invalid-XML and I/O exceptions from the reader are rethrown
 * wrapped in SpcfXmlBinderException.
 */
using System;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Io;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{

    public class SpcfXmlDeserializeHandler : ISpcfSaxHandler, ISpcfDeserializeContext
    {
        public virtual SpcfXmlNodeState State
        {
            get
            {
                // The top state is the one that receives the current start, end and content
                // events.
                return mStates.Peek();
            }
        }

        public virtual ISpcfXmlNamespaceResolver NamespaceResolver
        {
            get
            {
                return this.mNamespaceResolver;
            }
        }

        public virtual SpcfObjectResolver ObjectResolver
        {
            get
            {
                return this.mObjectResolver;
            }
        }

        public virtual ISpcfLinkResolver LinkResolver
        {
            get
            {
                return mLinkResolver;
            }
        }

        /// <summary>
        /// Passes a null specified type, and the chained constructor supplies a new
        /// SpcfObjectResolver.
        /// </summary>
        public SpcfXmlDeserializeHandler
            (SpcfXmlReader xmlReader, ISpcfXmlNamespaceResolver namespaceResolver)
            : this(xmlReader, null, namespaceResolver)
        {
        }

        /// <summary>
        /// Keeps the caller's object resolver but leaves the root type unspecified.
        /// </summary>
        public SpcfXmlDeserializeHandler
            (SpcfXmlReader xmlReader, ISpcfXmlNamespaceResolver namespaceResolver, ISpcfObjectResolver objectResolver)
            : this(xmlReader, null, namespaceResolver, objectResolver)
        {
        }

        public SpcfXmlDeserializeHandler
            (SpcfXmlReader xmlReader, SpcfClass specifiedType, ISpcfXmlNamespaceResolver namespaceResolver)
            : this(xmlReader, specifiedType, namespaceResolver, new SpcfObjectResolver())
        {
        }

        public SpcfXmlDeserializeHandler
            (SpcfXmlReader xmlReader, SpcfClass specifiedType, ISpcfXmlNamespaceResolver namespaceResolver, ISpcfObjectResolver objectResolver)
        {
            this.mXmlReader = xmlReader;
            this.mSpecifiedType = specifiedType;
            this.mNamespaceResolver = namespaceResolver;
            // The interface argument is cast to the concrete class, so null is accepted and
            // replaced in Deserialize, while an implementation of another type throws
            // InvalidCastException here.
            this.mObjectResolver = (SpcfObjectResolver)objectResolver;
        }

        public virtual object Deserialize(ISpcfLinkResolver resolver)
        {
            // The link resolver is kept for states to read, and the client resolver of the object
            // resolver is then set to null.
            this.mLinkResolver = resolver;

            // The cast to ISpcfResolver selects the other overload instead of recursing into this
            // one.
            return this.Deserialize((ISpcfResolver)null);
        }

        public virtual object Deserialize(ISpcfResolver resolver)
        {
            if (mObjectResolver == null)
            {
                this.mObjectResolver = new SpcfObjectResolver();
            }

            // Assigned on every call, so a previous client resolver is overwritten, even by null.
            mObjectResolver.ClientResolver = resolver;

            // Must happen before Parse, or the events would not reach this handler's states.
            this.mXmlReader.Settings.ContentHandler = this;

            // The root state starts with empty URI and name strings because no element has been
            // read yet.
            PushState(new SpcfXmlBeginState(mSpecifiedType, this, "", "", null));

            try
            {
                this.mXmlReader.Parse();
            }
            catch (SpcfArgumentNullException ex)
            {
                throw new SpcfXmlBinderException(ex);
            }
            catch (SpcfInvalidXmlException ex2)
            {
                throw new SpcfXmlBinderException(ex2);
            }
            catch (SpcfIOException ex3)
            {
                throw new SpcfXmlBinderException(ex3);
            }

            // Throws InvalidCastException if parsing leaves a state other than an end state on
            // top.
            SpcfXmlEndState state = (SpcfXmlEndState)mStates.Pop();

            return state.Object;
        }

        /// <summary>
        /// Shared by every event handler below. Its top entry decides how each event is
        /// interpreted.
        /// </summary>
        private SpcfStack<SpcfXmlNodeState> mStates = SpcfStack<SpcfXmlNodeState>.CreateInstance<SpcfXmlNodeState>();

        public virtual void PushState(SpcfXmlNodeState state)
        {
            mStates.Push(state);
        }

        public virtual SpcfXmlNodeState PopState()
        {
            return mStates.Pop();
        }

        /// <summary>
        /// Document boundaries need no handling, because the begin state seeded in Deserialize
        /// already marks the start.
        /// </summary>
        public virtual void StartDocument()
        {
        }

        public virtual void EndDocument()
        {
        }

        public virtual void StartElement(string uri, string name, string qName, SpcfList<SpcfXmlAttribute> attributes)
        {
            // The URI and local name are decoded before dispatch, while qName is passed on
            // unchanged.
            mStates.Peek().HandleBegin(SpcfXmlBinderUtilitiesNT.DecodeName(uri), SpcfXmlBinderUtilitiesNT.DecodeName(name), qName, attributes);
        }

        public virtual void EndElement(string uri, string name, string qName)
        {
            mStates.Peek().HandleEnd(SpcfXmlBinderUtilitiesNT.DecodeName(uri), SpcfXmlBinderUtilitiesNT.DecodeName(name), qName);
        }

        public virtual void ElementValue(string val)
        {
            // Text is decoded with SpcfXmlConvert before the state sees it.
            mStates.Peek().HandleContent(SpcfXmlConvert.DecodeString(val));
        }

        public virtual void ProcessingInstruction(string target, string data)
        {
            // NOP
        }

        public virtual ISpcfObjectIdentityResolver ObjectIdentityResolver
        {
            get { return mIdResolver; }
            set { this.mIdResolver = value; }
        }

        public virtual ISpcfXmlBinderDataInjector DataInjector
        {
            get
            {
                return mDataInjector;
            }
            set
            {
                mDataInjector = value;
            }
        }

        private SpcfObjectResolver mObjectResolver;

        private ISpcfLinkResolver mLinkResolver;

        private ISpcfObjectIdentityResolver mIdResolver;

        private SpcfXmlReader mXmlReader;

        private SpcfClass mSpecifiedType;

        private ISpcfXmlNamespaceResolver mNamespaceResolver;

        private ISpcfXmlBinderDataInjector mDataInjector;
    }

}
