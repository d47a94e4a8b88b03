/*
 * Describes a household with enum-typed choices and a HeatingOptions set, plus a check that the
 * required choices are filled in. Each enum reserves an Empty member for an unanswered choice.
 * containsValidData rejects the profile while cooking, main heating or house type is Empty, or
 * while no heating flag is set. House size, resident count, electric car count and solar panels
 * are not checked.
 */
using System.Runtime.Serialization;

namespace Dinghy.Models
{
	// Stores the profile and all necessary information connected to this specific user
	public class UserProfile
	{
		public HousingTypeEnum houseType { get; set; }
		public HousingSizeEnum houseSize { get; set; }
		public int numberOfResidents { get; set; }
		public HeatingOptions heating { get; set; }
		public HeatingTypeEnum mainHeating { get; set; }
        public CookingTypeEnum cooking { get; set; }
		public int numberOfElCars { get; set; }
		public bool hasSolarPanels { get; set; }

		/// <summary>
		/// Checks run in order and return false at the first failure. A new UserProfile fails at
		/// the cooking check, because enum properties default to 0, which is Empty, before heating
		/// (null by default) is ever touched. Once cooking is set, heating must be non-null or the
		/// call throws NullReferenceException.
		/// </summary>
		public bool containsValidData()
		{
            if (cooking == CookingTypeEnum.Empty)
                return false;

            if (!heating.AtLeastOneIsSelected())
                return false;

            // mainHeating is only tested against Empty; it is not compared with the flags set in
            // heating.
            if (mainHeating == HeatingTypeEnum.Empty)
                return false;

			if (houseType == HousingTypeEnum.Empty)
				return false;

			return true;
		}
	}

	/// <summary>
	/// Empty is -1 here, unlike in the other enums, so default(NumberEnum) is Zero rather than
	/// Empty.
	/// </summary>
	public enum NumberEnum
	{
		[DataMember(Name = "Empty")]
		Empty = -1,

		[DataMember(Name = "Zero")]
		Zero = 0,

		[DataMember(Name = "One")]
		One = 1,

		[DataMember(Name = "Two")]
		Two = 2,

		[DataMember(Name = "Three")]
		Three = 3,

		[DataMember(Name = "Four")]
		Four = 4,

		[DataMember(Name = "Five")]
		Five = 5
	}


	public enum YesNoEnum
	{
		[DataMember(Name = "Empty")]
		Empty = 0,

		[DataMember(Name = "Yes")]
		Yes = 1,

		[DataMember(Name = "No")]
		No = 2
	}

	public enum HousingTypeEnum
	{
		[DataMember(Name = "Empty")]
		Empty = 0,

		[DataMember(Name = "House")]
		House = 1,

		[DataMember(Name = "TownHouse")]
		TownHouse = 2,

		[DataMember(Name = "Apartment")]
		Apartment = 3,

		[DataMember(Name = "Cabin")]
		Cabin = 4
	}

	public enum HousingSizeEnum
	{
		[DataMember(Name = "Empty")]
		Empty = 0,

        [DataMember(Name = "Small")]
		Small = 1,

        [DataMember(Name = "Medium")]
		Medium = 2,

        [DataMember(Name = "Large")]
		Large = 3,

        [DataMember(Name = "XLarge")]
		XLarge = 4
	}

	/// <summary>
	/// The non-empty members match the eight HeatingOptions flags by name.
	/// </summary>
	public enum HeatingTypeEnum
	{
		[DataMember(Name = "Empty")]
		Empty = 0,

        [DataMember(Name = "ElectricRadiators")]
		ElectricRadiators = 1,

        [DataMember(Name = "HeatingCables")]
		HeatingCables = 2,

        [DataMember(Name = "DistrictHeating")]
		DistrictHeating = 3,

        [DataMember(Name = "HeatPump")]
		HeatPump = 4,

        [DataMember(Name = "WoodBurningStove")]
		WoodBurningStove = 5,

        [DataMember(Name = "GasFireplace")]
		GasFireplace = 6,

        [DataMember(Name = "PelletStove")]
		PelletStove = 7,
        
        [DataMember(Name = "OilFurnaces")]
        OilFurnaces = 8
	}

    public enum CookingTypeEnum
	{
		[DataMember(Name = "Empty")]
		Empty = 0,

        [DataMember(Name = "Electricity")]
		Electricity = 1,

        [DataMember(Name = "Gas")]
		Gas = 2
	}
}
