/*
 * Builds, for each Exchange object type, a sorted map from property name to its value type:
 * string, DateTime or bool. Each public method passes six name groups to Names; the first three
 * are always kept, the last three only with showFilter. For example GetAppointmentNames gives 7
 * names, or 11 with showFilter.
 */
using System;
using System.Collections.Generic;

namespace AutoMate.Plugins.Email.Binders.Exchange
{
    /// <summary>
    /// The properties of each Exchange object type, with their value types. Every list holds the
    /// properties an activity can set; with showFilter it also holds those only a filter can test.
    /// </summary>
    public static class Utilities
    {
        public static SortedDictionary<string, Type> GetAppointmentNames(bool showFilter)
        {
            return Names(showFilter,
                new[] { "Subject", "Body", "Location", "Categories" }, new[] { "StartTime", "EndTime" }, new[] { "IsAllDayEvent" },
                new[] { "Organizer" }, new[] { "DateTimeCreated" }, new[] { "HasAttachments", "IsRecurring" });
        }

        /// <summary>
        /// Contacts have no flags: 14 names, or 16 with showFilter.
        /// </summary>
        public static SortedDictionary<string, Type> GetContactNames(bool showFilter)
        {
            return Names(showFilter,
                new[] { "First", "Last", "Company", "JobTitle", "Email", "BusinessPhone", "MobilePhone", "Street", "City", "State", "ZIPOrPostalCode", "CountryOrRegion", "Body" },
                new[] { "Birthday" }, new string[0],
                new[] { "DisplayName" }, new[] { "DateTimeCreated" }, new string[0]);
        }

        public static SortedDictionary<string, Type> GetTaskNames(bool showFilter)
        {
            return Names(showFilter,
                new[] { "Subject", "Body", "Categories" }, new[] { "StartDate", "DueDate" }, new[] { "IsComplete" },
                new[] { "Owner" }, new[] { "DateTimeCreated", "CompleteDate" }, new string[0]);
        }

        /// <summary>
        /// Email has no dates to set, so DateTimeReceived and DateTimeSent appear only for filters:
        /// 6 names, or 10 with showFilter.
        /// </summary>
        public static SortedDictionary<string, Type> GetEmailNames(bool showFilter)
        {
            return Names(showFilter,
                new[] { "Subject", "Body", "To", "Cc", "Categories" }, new string[0], new[] { "IsRead" },
                new[] { "From" }, new[] { "DateTimeReceived", "DateTimeSent" }, new[] { "HasAttachments" });
        }

        /// <summary>The operators a property filter compares with.</summary>
        public static List<string> GetEnumNames()
        {
            return new List<string> { "IsEqualTo", "IsNotEqualTo", "IsGreaterThan", "IsGreaterThanOrEqualTo", "IsLessThan", "IsLessThanOrEqualTo", "Contains" };
        }

        /// <summary>
        /// Builds a new dictionary per call; SortedDictionary's default string order sorts the
        /// keys, whatever the order of the arrays.
        /// </summary>
        private static SortedDictionary<string, Type> Names(bool showFilter, string[] texts, string[] dates, string[] flags,
            string[] filterTexts, string[] filterDates, string[] filterFlags)
        {
            var names = new SortedDictionary<string, Type>();
            Add(names, texts, dates, flags);
            if (showFilter) Add(names, filterTexts, filterDates, filterFlags);
            return names;
        }

        /// <summary>
        /// Assigns through the indexer, so a name in two groups is not an error: the later group's
        /// type wins, with flags after dates after texts, and filter groups after settable ones.
        /// </summary>
        private static void Add(SortedDictionary<string, Type> names, string[] texts, string[] dates, string[] flags)
        {
            foreach (string name in texts) names[name] = typeof(string);
            foreach (string name in dates) names[name] = typeof(DateTime);
            foreach (string name in flags) names[name] = typeof(bool);
        }
    }
}
