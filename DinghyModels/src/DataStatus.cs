/*
 * Keeps process-wide HTTP status codes for each kind of fetched data: profile, breakdown,
 * estimation, comparison, and consumption for the current, previous and selected day, month and
 * year. Each code is a settable static property paired with a read-only bool that is true only
 * when the code equals OK. Callers store the result of a request in the code, and other code tests
 * the bool. Because the class is static, every caller shares the same values, and each new setting
 * overwrites the last.
 */
using System;
using System.Net;

namespace Dinghy.Models
{
    public static class DataStatus
    {
        /// <summary>
        /// Until it is set, the code holds default(HttpStatusCode), which is zero and not OK, so
        /// Profile starts false; the same holds for every pair below.
        /// </summary>
        public static HttpStatusCode ProfileDataStatus { get; set; }
        public static bool Profile
        {
            get { return ProfileDataStatus == HttpStatusCode.OK; }
        }

        public static HttpStatusCode BreakdownDataStatus { get; set; }
        /// <summary>
        /// Any code other than OK, such as NotFound or a server error, makes this false, so the
        /// bool does not tell different failures apart.
        /// </summary>
        public static bool Breakdown
        {
            get { return BreakdownDataStatus == HttpStatusCode.OK; }
        }

        public static HttpStatusCode EstimationDataStatus { get; set; }
        public static bool Estimation
        {
            get { return EstimationDataStatus == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ComparisonDataStatus { get; set; }
        public static bool Comparison
        {
            get { return ComparisonDataStatus == HttpStatusCode.OK; }
        }

        /// <summary>
        /// The nine consumption pairs below follow one pattern, current, previous and selected for
        /// each of day, month and year, and each is set and checked independently.
        /// </summary>
        public static HttpStatusCode ConsumptionDataStatusCurrentDay { get; set; }
        public static bool ConsumptionCurrentDay
        {
            get { return ConsumptionDataStatusCurrentDay == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ConsumptionDataStatusPreviousDay { get; set; }
        public static bool ConsumptionPreviousDay
        {
            get { return ConsumptionDataStatusPreviousDay == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ConsumptionDataStatusSelectedDay { get; set; }
        public static bool ConsumptionSelectedDay
        {
            get { return ConsumptionDataStatusSelectedDay == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ConsumptionDataStatusCurrentMonth { get; set; }
        public static bool ConsumptionCurrentMonth
        {
            get { return ConsumptionDataStatusCurrentMonth == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ConsumptionDataStatusPreviousMonth { get; set; }
        public static bool ConsumptionPreviousMonth
        {
            get { return ConsumptionDataStatusPreviousMonth == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ConsumptionDataStatusSelectedMonth { get; set; }
        public static bool ConsumptionSelectedMonth
        {
            get { return ConsumptionDataStatusSelectedMonth == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ConsumptionDataStatusCurrentYear { get; set; }
        public static bool ConsumptionCurrentYear
        {
            get { return ConsumptionDataStatusCurrentYear == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ConsumptionDataStatusPreviousYear { get; set; }
        public static bool ConsumptionPreviousYear
        {
            get { return ConsumptionDataStatusPreviousYear == HttpStatusCode.OK; }
        }

        public static HttpStatusCode ConsumptionDataStatusSelectedYear { get; set; }
        public static bool ConsumptionSelectedYear
        {
            get { return ConsumptionDataStatusSelectedYear == HttpStatusCode.OK; }
        }
    }
}
