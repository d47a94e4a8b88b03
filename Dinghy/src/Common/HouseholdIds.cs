/*
 * Named household id strings; MarketUserProvider's Customer setter substitutes A for matching ids.
 */
namespace Dinghy.Common
{
    public class HouseholdIds
    {
        public const string A = "68063";
        public const string C = "96745";
        public const string D = "237749";
        public const string E = "376939";
        public const string F = "395378";
    }
}
