namespace Dinghy.Models.MarketUser
{
    /// <summary>
    /// The household that a signed-in user is linked to in the market-user API.
    /// </summary>
    public class Household
    {
        public string HouseholdId { get; set; }
        public string MeterId { get; set; }
        public string FullName { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string PostCode { get; set; }
        public string City { get; set; }
        public string County { get; set; }
    }
}
