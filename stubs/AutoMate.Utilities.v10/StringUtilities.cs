// Stand-in for the host's utility library (AutoMate.Utilities.v10): the string helpers the
// plug-in calls.
using System;

namespace AutoMate.Utilities.v10
{
    public static class StringUtilities
    {
        /// <summary>
        /// The member of T that the text names, ignoring case; the fallback when it names none.
        /// </summary>
        public static T StringToEnum<T>(string value, T fallback) where T : struct
        {
            T result;
            if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out result) && Enum.IsDefined(typeof(T), result))
                return result;
            return fallback;
        }
    }
}
