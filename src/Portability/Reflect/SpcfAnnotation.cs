using System;

namespace Intuit.Spc.Foundations.Portability.Reflect
{
    /// <summary>
    /// An attribute found on a class member.
    /// </summary>
    public class SpcfAnnotation
    {
        private Attribute mAnnotation;

        internal SpcfAnnotation(Attribute annotation)
        {
            mAnnotation = annotation;
        }

        public Attribute EncapsulatedAnnotation
        {
            get { return mAnnotation; }
        }
    }
}
