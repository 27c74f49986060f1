/*
 * Captures an element subtree that the binder does not map and rebuilds it as XML text. When the
 * subtree closes, the text goes to the context's data injector. The constructor replays the start
 * tag of the element that triggered the capture. After that, every nested begin, text and end
 * event is appended to one builder. A depth counter makes sure only the outermost element's
 * closing tag finishes the capture.
 */
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Primary.Serialization;
using Intuit.Spc.Foundations.Primary.Xml;

namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
	public class SpcfXmlInjectedDataState : SpcfXmlNodeState
	{
		public SpcfXmlInjectedDataState(string name, object obj,
                SpcfXmlNodeState parent, ISpcfDeserializeContext context,
                string parentUri, string parentQName, SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, parent, context, parentUri, parentQName, parentAttributes)
        {
            // Field initializers run before this body, so the builder already exists. This call
            // records the triggering start tag and raises the depth to 1.
            HandleBegin(parentUri, name, parentQName, parentAttributes);
		}

        /// <summary>
        /// Rises on each start tag and falls on each end tag. Zero means the captured subtree is
        /// complete.
        /// </summary>
        private int mDepthCounter = 0;
        internal  SpcfStringBuilder mBuilder = SpcfStringBuilder.CreateInstance();

        public override void HandleBegin(string uri, string name, string qName,
            SpcfList<SpcfXmlAttribute> attributes)
        {
            mDepthCounter++;
            mBuilder.Append("<");
            string xmlns = "";
            //if we found our own namespace, we dont want to write it again when adding the attributes
            mBuilder.Append(qName);

            // A namespace declaration is written only for a prefixed name with a URI. For example,
            // qName "ns:item" writes xmlns:ns="<encoded uri>". An unprefixed name splits into one
            // part, so no declaration is written.
            if(uri != null && !uri.Equals("") && qName != null && !qName.Equals("")) {
                string[] names = SpcfStringUtil.Split(qName,":");
                if(names.Length == 2) {
                   xmlns = "xmlns:" + names[0];
                   mBuilder.Append(" ");
                   mBuilder.Append(xmlns);
                   mBuilder.Append("=");
                   mBuilder.Append("\"");
                   mBuilder.Append(SpcfXmlBinderUtilitiesNT.EncodeName(uri));
                   mBuilder.Append("\"");
                }
            }
            if(attributes != null) {
                for(int i = 0; i < attributes.Size; i++) {
                    SpcfXmlAttribute attribute = attributes.GetItem(i);
                    // An attribute with the same name as the declaration just written is skipped,
                    // so that the declaration does not appear twice.
                    if(!attribute.Name.Equals(xmlns)) {
                        mBuilder.Append(" ");
                        mBuilder.Append(attribute.Name);
                        mBuilder.Append("=");
                        mBuilder.Append("\"");
                        // Attribute values and content arrive unescaped, so they are escaped again.
                        mBuilder.Append(System.Security.SecurityElement.Escape(attribute.Value));
                        mBuilder.Append("\"");
                    }
                }
            }
            mBuilder.Append(">");
        }

        public override void HandleContent(string content)
        {
            // Text also arrives unescaped, so it is escaped before it is appended, just like the
            // attribute values.
            mBuilder.Append(System.Security.SecurityElement.Escape(content));
        }

        public override void HandleEnd(string uri, string name, string qName)
        {
            mDepthCounter--;
            mBuilder.Append("</");
            // The closing tag uses the qualified name when one is given and falls back to the
            // local name otherwise.
            if(qName != null && qName.Length > 0) {
                mBuilder.Append(qName);
            }
            else {
                mBuilder.Append(name);
            }
            mBuilder.Append(">");
            // Both tests are needed. A nested element with the same local name does not end the
            // capture, because the depth is still above zero at its close.
            if(name.Equals(Name) && mDepthCounter == 0) {
              if(Context.DataInjector != null) {
                  try {
                      // The injector gets the owning object, the captured XML text and the
                      // context's object resolver.
                      Context.DataInjector.InjectedDataFound(Object, mBuilder.ToString(), Context.ObjectResolver);
                  }
                  catch(System.Exception e) {
                      throw new SpcfXmlBinderException("Error invoking client supplied data injector", e);
                  }
              }
              // The pop happens whether or not an injector is set. If the injector throws, the
              // wrapped exception leaves before the pop.
              Context.PopState();
            }
        }
  }
}
