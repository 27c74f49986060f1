/*
 * Reads an element that fills a complex-typed property of the parent's object. If the parent
 * already holds a value, that object is reused and filled in place. A new instance is made only
 * when none exists, or when the namespace resolver maps the element's URI to a different class.
 * Child elements go to states for the properties they name. When the element closes, the result,
 * or the object its href resolves to, is written back to the parent property unless the reused
 * instance was filled in place.
 */
using Intuit.Spc.Foundations.Portability.Annotations.Serialization;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Primary.Xml;
using Intuit.Spc.Foundations.Primary.Serialization;



namespace Intuit.Spc.Foundations.PrimarySpecific.Serialization
{
    public class SpcfXmlObjectChildState : SpcfXmlObjectNodeState
    {
        private SpcfProperty mProperty;

        /// <summary>
        /// True only when the reused value actually became this state's object. HandleEnd then
        /// skips the assignment because the object is already in place.
        /// </summary>
        private bool usedExistingObject = false;

        public SpcfXmlObjectChildState(string name, object obj, SpcfXmlNodeState parent,
            ISpcfDeserializeContext context,
            SpcfProperty property, string parentUri, string parentQName,
            SpcfList<SpcfXmlAttribute> parentAttributes) :
            base(name, obj, property.PropertyType, parent, context, parentUri,
            parentQName, parentAttributes)
        {
            this.mProperty = property;
            // With an href link, nothing is created or read here. The target object is resolved in
            // HandleEnd.
            if (!HasLinkHref())
            {
                SpcfAnnotation annotation =
                    property.GetAnnotation(typeof(SpcfXmlBinderResolve));
                SpcfXmlBinderResolve binderResolveAnnotationInstance = null;
                if (annotation != null)
                {
                    binderResolveAnnotationInstance =
                        (SpcfXmlBinderResolve)annotation.EncapsulatedAnnotation;
                }

                // Reads the parent object's current property value. Any failure is rethrown as
                // SpcfXmlBinderException.
                object existingPropertyObject = this.ExistingPropertyObject;
                if (existingPropertyObject != null) {

                    bool usedExistingPropertyObject = true;

                    // If the XML element has a namespace with an attached class definition,
                    // but the parent class definition
                    // does not have the same definition, leave the definition in the XML alone, and
                    // create a new object.
                    SpcfClass existingClass = SpcfClass.CreateInstance(existingPropertyObject);
                    // The class check runs only when the element has a namespace URI. The resolver
                    // looks up that URI with an empty prefix. When there is no resolver, or it
                    // resolves nothing, the existing object is kept.
                    if((parentUri != null) && !parentUri.Equals(""))
                    {
                        var nsResolver = context.NamespaceResolver;
                            SpcfXmlNamespace nameSpace = new SpcfXmlNamespace("", parentUri);
                        if(nsResolver != null) {
                            SpcfClass resolvedClass = nsResolver.Resolve(nameSpace);
                            if(resolvedClass != null && !existingClass.Equals(resolvedClass)) {
                                CreateObject(binderResolveAnnotationInstance);
                                usedExistingPropertyObject = false;
                            }
                        }
                    }

                    // The reused object is changed in place by its children, so HandleEnd does not
                    // assign it again, unless ExistingObject swapped in the instance already
                    // registered under the element's objRef id.
                    if(usedExistingPropertyObject) {
                        this.ExistingObject = existingPropertyObject;
                        usedExistingObject = this.Object == existingPropertyObject;
                    }
                }
                else
                {
                    // The parent property is empty, so a new instance is made, using the
                    // property's resolve annotation if it has one.
                    CreateObject(binderResolveAnnotationInstance);
                }
            }
        }

        public override void HandleBegin(string uri, string name, string qName,
            SpcfList<SpcfXmlAttribute> attributes)
        {
            if (IsInjectedXml(attributes)) {
                ResolveInjected(uri, name, qName, attributes);
            }
            else {
                SpcfProperty prop = GetProperty(ClassType, name);
                AppendNewChildNodeState(name, prop, uri, qName, attributes);
            }
        }

        public override void HandleEnd(string uri, string name, string qName)
       {
            base.HandleEnd();

            object retrObj = null;
            if (HasLinkHref()) {
                 retrObj = ResolveHref(qName);
            }
            else {
                retrObj = this.Object;
            }

           // The value is assigned whenever a new object was created, an href was resolved, or
           // ExistingObject substituted a different instance.
           if(!usedExistingObject) {
                SetExistingPropertyObject(retrObj, uri, name, qName);
           }
           Context.PopState();
        }

        /// <summary>
        /// Sets the property on the parent's object. A failure is wrapped in a message that names
        /// the element, the parent class, the property and the value's class, for example "[uri: u
        /// name: n qName: q] for: A.B= C".
        /// </summary>
        private void SetExistingPropertyObject(object o, string uri, string name, string qName)
        {
            try {
                mProperty.SetValue(Parent.Object, o);
            }
            catch(System.Exception e) {
                string parentClassName = "[null]";
                // A missing parent or parent object is reported as [null], so that building the
                // message does not fail a second time.
                if(Parent != null && Parent.Object != null) {
                    SpcfClass parentClass = SpcfClass.CreateInstance(Parent.Object.GetType());
                    parentClassName = parentClass.FullName;
                }
                string xmlObjectClassName = "[null]";
                if(o != null) {
                    SpcfClass objClass = SpcfClass.CreateInstance(o.GetType());
                    xmlObjectClassName = objClass.FullName;
                }
                throw new SpcfXmlBinderException(
                    "Failed to set value for XML element [uri: " + uri + " name: " + name + " qName: " +
                    qName + "] for: " + parentClassName + "." + mProperty.Name + "= " +
                     xmlObjectClassName, e);
            }
        }

        /// <summary>
        /// Current value of the property on the parent's object. Null means nothing is set yet, and
        /// in that case the constructor creates a new instance.
        /// </summary>
        private object ExistingPropertyObject
        {
            get
            {
                object existingPropertyObject = null;
                try {
                    existingPropertyObject = mProperty.GetValue(Parent.Object, null);
                }
                catch(System.Exception e) {
                    string parentClassName = "[null]";
                    if(Parent != null && Parent.Object != null) {
                        SpcfClass parentClass = SpcfClass.CreateInstance(Parent.Object.GetType());
                        parentClassName = parentClass.FullName;
                    }
                    string xmlObjectClassName = "[null]";
                    if(existingPropertyObject != null) {
                        SpcfClass objClass = SpcfClass.CreateInstance(existingPropertyObject.GetType());
                        xmlObjectClassName = objClass.FullName;
                    }
                    throw new SpcfXmlBinderException(
                        "Exception throw attempting to check property for an existing value for: " + parentClassName + "." +
                        mProperty.Name + "= " + xmlObjectClassName, e);
                }
                return existingPropertyObject;
            }
        }
    }
}
