namespace Dinghy.Models.Enums
{
    /// <summary>
    /// The housing setting that a settings popup changes.
    /// </summary>
    public enum TypeSettingEnum
    {
        HousingType,
        HousingSize,
        NumLiving,
        HousingHeating,
        HousingMainHeating,
        HousingCooking,
        HousingElCars,
        HousingSolarPanels
    }
}
