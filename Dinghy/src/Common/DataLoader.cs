/*
 * Refreshes the cached consumption data for the signed-in household, at most once every five
 * minutes unless a user asks, and lets overlapping calls share one running refresh. Update checks
 * the throttle and the household id, then runs RunUpdate. RunUpdate first moves
 * DateTimeHelper.CurrentDay to the newest day that has cost data. Then, on the first run or when
 * that day moved forward, FetchData fires all data requests together. The request builders read
 * CurrentDay and related DateTimeHelper values, so they must run after FindLatestDay. The running
 * flag, the in-flight task and the last-run time are static and shared by every instance.
 */
using Dinghy.Models;
using Dinghy.Utils.Caching;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Dinghy.Common {
    public class DataLoader {
        /// <summary>
        /// The refresh currently in flight, handed to callers that arrive while it runs.
        /// </summary>
        private static Task<bool> _runningTask;
        private static bool _running;
        private const string LastRunCacheKey = "DataLoaderLastRunDateTime";
        
        /// <summary>
        /// Stored through CacheManager under LastRunCacheKey and set only where a RunUpdate
        /// completes without throwing.
        /// </summary>
        public static DateTime LastRun {
            get => CacheManager.Get<DateTime>(LastRunCacheKey);
            private set => CacheManager.Insert(LastRunCacheKey, value);
        }

        private DockProvider _dockProvider;

        public DataLoader() {
            _dockProvider = new DockProvider();
        }

        /// <summary>
        /// Returns true only when a fetch ran. Without userRequested, a call within five minutes of
        /// LastRun returns false: with LastRun at 10:00 and now 10:03, 10:05 &gt; 10:03. Calls made
        /// while a refresh runs await the same task instead of starting another.
        /// </summary>
        public async Task<bool> Update(bool userRequested = false) {            
            if (!userRequested)
                if (LastRun.AddMinutes(5) > DateTime.UtcNow)
                    return false;
            
            // Every request needs the household id, so without a customer or an id nothing is
            // fetched.
            if (MarketUserProvider.Customer?.HouseholdId == null)
                return false;

            if (_running)
                return await _runningTask;
            
            // The task is stored before the flag is set, and both are static, so callers on any
            // instance join this refresh.
            _runningTask = RunUpdate();
            _running = true;
            try {
                return await _runningTask;
            } finally {
                // Cleared on a failed update too, so the next call starts a new one.
                _running = false;
            }
        }

        private async Task<bool> RunUpdate() {
            bool updateRan = false;
            // Captured before FindLatestDay so the check below can tell whether that call moved
            // CurrentDay forward.
            var storedCurrent = DateTimeHelper.CurrentDay;

            await FindLatestDay();

            // A LastRun equal to default(DateTime) counts as no earlier run, so everything is
            // fetched with useCached true.
            if (LastRun == default(DateTime)) {
                await FetchData(true);
                updateRan = true;
            } else if (DateTimeHelper.CurrentDay > storedCurrent) { //If it returned a new day.
                // A newer day means earlier responses are out of date, so the requests go out with
                // useCached false.
                await FetchData(false);
                updateRan = true;
            }

            // Set even when nothing was fetched, which restarts the five-minute window in Update.
            LastRun = DateTime.UtcNow;

            return updateRan;
        }

        /**
         * Finds the newest date with consumption for the year in question and assigns the current day
         * to be that month. This must be cached yearly, monthly and daily.
         */
        private async Task FindLatestDay() {
            // Starts at the current UTC year and steps back one year for each non-OK answer.
            var searchYear = DateTime.UtcNow.Year;
            var yearly = await _dockProvider.GetYearlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", searchYear, false);

            while (yearly.StatusCode != HttpStatusCode.OK) {
                searchYear--;
                // Returns once searchYear falls to the constant or below, so the lowest year ever
                // queried is one above it. Returning here leaves CurrentDay unchanged.
                if (searchYear - 1 < 2017) {
                    return;
                }
                yearly = await _dockProvider.GetYearlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", searchYear, false);
            }

            // The consumption keys are dates. The largest one marks the newest month with data,
            // and that month is then fetched to find its newest day.
            var latestMonth = yearly.Data.Consumption.Keys.Max();

            if (yearly.StatusCode == HttpStatusCode.OK) {
                var monthly = await _dockProvider.GetMonthlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", latestMonth.Year, latestMonth.Month, false);
                // A month that answers with no data leaves CurrentDay as it is.
                if (monthly.StatusCode == HttpStatusCode.OK && monthly.Data?.Consumption?.Count > 0)
                    DateTimeHelper.CurrentDay = monthly.Data.Consumption.Keys.Max();
            }
        }

        /// <summary>
        /// Collects sixteen requests and awaits them together. If any of them throws, the awaited
        /// WhenAll throws too, and the exception leaves RunUpdate before LastRun is set.
        /// </summary>
        private async Task FetchData(bool useCached = true) {
            var tasks = new List<Task>();

            //Update cache-list
            tasks.AddRange(MonthUpdateTasks(useCached));
            tasks.Add(MonthlyEstimationTask(useCached));
            tasks.Add(ComparisonTask(useCached));
            tasks.AddRange(BreakdownTasks(useCached));
            tasks.AddRange(YearUpdateTasks(useCached));
            tasks.AddRange(DayUpdateTasks(useCached));

            await Task.WhenAll(tasks);
        }

        private Task ComparisonTask(bool useCached = true) {
            return _dockProvider.GetComparison(MarketUserProvider.Customer.HouseholdId, useCached);
        }

        /// <summary>
        /// Monthly estimate for the year and month of CurrentDay.
        /// </summary>
        private Task MonthlyEstimationTask(bool useCached = true) {
            return _dockProvider.GetMonthlyEstimation(MarketUserProvider.Customer.HouseholdId, DateTimeHelper.CurrentDay.Year, DateTimeHelper.CurrentDay.Month, useCached);
        }

        private List<Task> BreakdownTasks(bool useCached = true) {
            // Weekly and monthly cost breakdowns anchored on CurrentDay.
            var a = _dockProvider.GetBreakdownWeek(MarketUserProvider.Customer.HouseholdId, "cost", DateTimeHelper.CurrentDay.Year, DateTimeHelper.CurrentDay.Month, DateTimeHelper.CurrentDay.Day, useCached);
            var b = _dockProvider.GetBreakdownMonth(MarketUserProvider.Customer.HouseholdId, "cost", DateTimeHelper.CurrentDay.Year, DateTimeHelper.CurrentDay.Month, useCached);

            return new List<Task>() { a, b };
        }

        private List<Task> YearUpdateTasks(bool useCached = true) {
            // Cost and energy totals for the current and the previous year, four requests in all.
            var a = _dockProvider.GetYearlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", DateTimeHelper.CurrentYear.Year, useCached);
            var b = _dockProvider.GetYearlyConsumption(MarketUserProvider.Customer.HouseholdId, "energy", DateTimeHelper.CurrentYear.Year, useCached);
            var c = _dockProvider.GetYearlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", DateTimeHelper.PreviousYear.Year, useCached);
            var d = _dockProvider.GetYearlyConsumption(MarketUserProvider.Customer.HouseholdId, "energy", DateTimeHelper.PreviousYear.Year, useCached);

            return new List<Task>() { a, b, c, d };
        }

        /**
       * Has to be updated monthly.
       */
        private List<Task> MonthUpdateTasks(bool useCached = true) {
            // Cost and energy for the current and the previous month.
            var a = _dockProvider.GetMonthlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", DateTimeHelper.CurrentMonth.Year, DateTimeHelper.CurrentMonth.Month, useCached);
            var b = _dockProvider.GetMonthlyConsumption(MarketUserProvider.Customer.HouseholdId, "energy", DateTimeHelper.CurrentMonth.Year, DateTimeHelper.CurrentMonth.Month, useCached);
            var c = _dockProvider.GetMonthlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", DateTimeHelper.PreviousMonth.Year, DateTimeHelper.PreviousMonth.Month, useCached);
            var d = _dockProvider.GetMonthlyConsumption(MarketUserProvider.Customer.HouseholdId, "energy", DateTimeHelper.PreviousMonth.Year, DateTimeHelper.PreviousMonth.Month, useCached);

            return new List<Task>() { a, b, c, d };
        }

        /**
         * Update these on or after."Now".
         *
         * Has to be updated daily.
         */
        private List<Task> DayUpdateTasks(bool useCached = true) {
            // Cost and energy for CurrentDay and PreviousDay.
            var a = _dockProvider.GetDailyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", DateTimeHelper.CurrentDay, useCached);
            var b = _dockProvider.GetDailyConsumption(MarketUserProvider.Customer.HouseholdId, "energy", DateTimeHelper.CurrentDay, useCached);
            var c = _dockProvider.GetDailyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", DateTimeHelper.PreviousDay, useCached);
            var d = _dockProvider.GetDailyConsumption(MarketUserProvider.Customer.HouseholdId, "energy", DateTimeHelper.PreviousDay, useCached);

            return new List<Task>() { a, b, c, d };
        }
    }
}
