using System;

namespace Intuit.Spc.Foundations.Portability.Util
{
    /// <summary>
    /// A date and time value.
    /// </summary>
    public class SpcfCalendar
    {
        private DateTime mTime;

        private SpcfCalendar(DateTime time)
        {
            mTime = time;
        }

        /// <summary>
        /// Creates a calendar set to the given date and time.
        /// </summary>
        public static SpcfCalendar CreateInstance(DateTime time)
        {
            return new SpcfCalendar(time);
        }

        /// <summary>
        /// The date and time held.
        /// </summary>
        public DateTime Time
        {
            get { return mTime; }
        }
    }
}
