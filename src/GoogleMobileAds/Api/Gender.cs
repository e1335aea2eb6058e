namespace GoogleMobileAds.Api {
	// Denotes a user's gender.
	public enum Gender {
		// Constant used to specify an unknown gender.
		Unknown = 0,

		// Constant used to specify that the gender is male.
		Male = 1,

		// Constant used to specify that the gender is female.
		Female = 2,
	};
}
