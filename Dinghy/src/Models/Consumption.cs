/*
 * Loads cost and energy for the signed-in household for one period from DockProvider, then records
 * the outcome in DataStatus. The constructor fixes the range and whether the period is current.
 * DateTime must be set before FetchConsumption, because it supplies the year, month or day asked
 * for. The fetch awaits the cost request and then the energy request, one after the other. Only
 * the cost response's status reaches DataStatus, in one of six slots chosen by range and
 * isCurrent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dinghy.Common;
using Dinghy.Models.Enums;

namespace Dinghy.Models
{
    /// <summary>
    /// Cost and energy of the signed-in household for the year, month or day of DateTime, as the
    /// current or the previous period; the cost status goes into the matching DataStatus.
    /// </summary>
    public class Consumption
    {
        private readonly ConsumptionRanges _range;
        private readonly bool _isCurrent;

        public Consumption(ConsumptionRanges range, bool isCurrent)
        {
            _range = range;
            _isCurrent = isCurrent;
        }

        public DateTime DateTime { get; set; }
        public BaseConsumption Cost { get; private set; } = new BaseConsumption();
        public BaseConsumption Energy { get; private set; } = new BaseConsumption();
        /// <summary>
        /// When the consumption values are absent, these give an empty list. Each read copies the
        /// values into a new list.
        /// </summary>
        public List<double> CostValues => Cost.Consumption?.Values.ToList() ?? new List<double>();
        public List<double> EnergyValues => Energy.Consumption?.Values.ToList() ?? new List<double>();

        public async Task FetchConsumption()
        {
            // The household is read from MarketUserProvider.Customer at call time, not at
            // construction.
            var householdId = MarketUserProvider.Customer.HouseholdId;
            var dock = new DockProvider();
            Response<BaseConsumption> cost, energy;
            // Day, and any value outside the enum, take the daily call. That call gets the whole
            // DateTime rather than just year and month.
            switch (_range)
            {
                case ConsumptionRanges.Year:
                    cost = await dock.GetYearlyConsumption(householdId, "cost", DateTime.Year);
                    energy = await dock.GetYearlyConsumption(householdId, "energy", DateTime.Year);
                    break;
                case ConsumptionRanges.Month:
                    cost = await dock.GetMonthlyConsumption(householdId, "cost", DateTime.Year, DateTime.Month);
                    energy = await dock.GetMonthlyConsumption(householdId, "energy", DateTime.Year, DateTime.Month);
                    break;
                default:
                    cost = await dock.GetDailyConsumption(householdId, "cost", DateTime);
                    energy = await dock.GetDailyConsumption(householdId, "energy", DateTime);
                    break;
            }
            // Both values are replaced on every fetch, whether or not the requests succeeded.
            Cost = cost.Data;
            Energy = energy.Data;
            // Only the cost status is recorded. The energy response's status is not kept anywhere.
            SetStatus(cost.StatusCode);
        }

        private void SetStatus(HttpStatusCode status)
        {
            switch (_range)
            {
                // Each guarded case must stay above the unguarded case of its range, or the
                // current slot would never be reached. Example: new
                // Consumption(ConsumptionRanges.Month, false) skips the guarded Month case and
                // writes ConsumptionDataStatusPreviousMonth.
                case ConsumptionRanges.Year when _isCurrent:
                    DataStatus.ConsumptionDataStatusCurrentYear = status;
                    break;
                case ConsumptionRanges.Year:
                    DataStatus.ConsumptionDataStatusPreviousYear = status;
                    break;
                case ConsumptionRanges.Month when _isCurrent:
                    DataStatus.ConsumptionDataStatusCurrentMonth = status;
                    break;
                case ConsumptionRanges.Month:
                    DataStatus.ConsumptionDataStatusPreviousMonth = status;
                    break;
                case ConsumptionRanges.Day when _isCurrent:
                    DataStatus.ConsumptionDataStatusCurrentDay = status;
                    break;
                // Day with isCurrent false ends here, and so does any value outside the enum.
                default:
                    DataStatus.ConsumptionDataStatusPreviousDay = status;
                    break;
            }
        }
    }
}
