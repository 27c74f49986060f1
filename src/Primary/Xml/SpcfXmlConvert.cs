using System;
using System.Globalization;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Portability.Util;

namespace Intuit.Spc.Foundations.Primary.Xml
{
    /// <summary>
    /// Converts the binder's primitive values to and from their XML text, culture-invariant and
    /// exactly: strings, the numeric types, bool, char, enums by name, SpcfCalendar and
    /// SpcfUniqueId.
    /// </summary>
    public static class SpcfXmlConvert
    {
        public static string ToStringValue(object value, SpcfClass classType)
        {
            SpcfCalendar calendar = value as SpcfCalendar;
            if (calendar != null)
            {
                return calendar.Time.ToString("o", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object ConvertStringTo(SpcfClass classType, string text)
        {
            Type type = classType.EncapsulatedType;
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (classType.IsSameOrSubclassOf(typeof(SpcfCalendar)))
            {
                return SpcfCalendar.CreateInstance(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
            }
            if (classType.IsSameOrSubclassOf(typeof(SpcfUniqueId)))
            {
                return new SpcfUniqueId(text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text as read: the writer encodes nothing beyond XML escaping, which the reader has
        /// already undone.
        /// </summary>
        public static string DecodeString(string text)
        {
            return text;
        }
    }
}
