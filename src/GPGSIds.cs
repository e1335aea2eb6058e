/// <summary>
/// Holds achievement identifiers as compile-time string constants, so other code can name an
/// achievement through a checked field instead of retyping a string literal. The class is static,
/// has no methods or state and cannot be instantiated, so each member is read directly as GPGSIds
/// plus the field name. Because the members are const, their values are copied into each calling
/// assembly when it compiles, so a changed value here takes effect in callers only after they are
/// rebuilt.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Each value follows from its field name: drop the leading achievement_, collapse a double
    /// underscore to one, upper-case the rest and put ACHIEVEMENT_ID_ in front. Here
    /// french_restaurant__brasserie becomes FRENCH_RESTAURANT_BRASSERIE, which gives the string on
    /// this line. The same rule holds for every field below, so a field and its value can be
    /// matched by eye.
    /// </summary>
    public const string achievement_french_restaurant__brasserie = "ACHIEVEMENT_ID_FRENCH_RESTAURANT_BRASSERIE";
    public const string achievement_haughty_cat_in_love = "ACHIEVEMENT_ID_HAUGHTY_CAT_IN_LOVE";
    public const string achievement_curry_restaurant__mild = "ACHIEVEMENT_ID_CURRY_RESTAURANT_MILD";
    public const string achievement_lots_of_cats = "ACHIEVEMENT_ID_LOTS_OF_CATS";
    public const string achievement_hmm_cat_eyes = "ACHIEVEMENT_ID_HMM_CAT_EYES";
    public const string achievement_cat_in_a_spoon = "ACHIEVEMENT_ID_CAT_IN_A_SPOON";
    public const string achievement_striped_cat_squeezes_in = "ACHIEVEMENT_ID_STRIPED_CAT_SQUEEZES_IN";
    public const string achievement_haughty_cat = "ACHIEVEMENT_ID_HAUGHTY_CAT";
    /// <summary>
    /// The double underscore in a field name separates a series name from a step in that series,
    /// here yakitori_restaurant and challenger. In the value it shrinks to a single underscore, so
    /// the value alone no longer shows where the series name ends and the step begins.
    /// </summary>
    public const string achievement_yakitori_restaurant__challenger = "ACHIEVEMENT_ID_YAKITORI_RESTAURANT_CHALLENGER";
    public const string achievement_curry_restaurant__spicy = "ACHIEVEMENT_ID_CURRY_RESTAURANT_SPICY";
    public const string achievement_scared_cat = "ACHIEVEMENT_ID_SCARED_CAT";
    public const string achievement_sushi_restaurant__beginner = "ACHIEVEMENT_ID_SUSHI_RESTAURANT_BEGINNER";
    public const string achievement_ramen_restaurant__pushcart = "ACHIEVEMENT_ID_RAMEN_RESTAURANT_PUSHCART";
    /// <summary>
    /// Fields are not grouped by series. The burger_joint steps appear here and again further down
    /// as double, triple and quadruple, so find a series by searching for its name rather than by
    /// reading neighbouring lines.
    /// </summary>
    public const string achievement_burger_joint__single = "ACHIEVEMENT_ID_BURGER_JOINT_SINGLE";
    public const string achievement_rubber_ring_cat = "ACHIEVEMENT_ID_RUBBER_RING_CAT";
    public const string achievement_jack_in_the_box_cat = "ACHIEVEMENT_ID_JACK_IN_THE_BOX_CAT";
    public const string achievement_ramen_restaurant__food_stand = "ACHIEVEMENT_ID_RAMEN_RESTAURANT_FOOD_STAND";
    public const string achievement_threatening_cats = "ACHIEVEMENT_ID_THREATENING_CATS";
    public const string achievement_waterscooting_cat = "ACHIEVEMENT_ID_WATERSCOOTING_CAT";
    public const string achievement_surfing_cat = "ACHIEVEMENT_ID_SURFING_CAT";
    public const string achievement_waiter_cat = "ACHIEVEMENT_ID_WAITER_CAT";
    public const string achievement_fallen_cats = "ACHIEVEMENT_ID_FALLEN_CATS";
    public const string achievement_king_of_the_cats = "ACHIEVEMENT_ID_KING_OF_THE_CATS";
    public const string achievement_chinese_restaurant__beginner = "ACHIEVEMENT_ID_CHINESE_RESTAURANT_BEGINNER";
    public const string achievement_ui_gauge_cat = "ACHIEVEMENT_ID_UI_GAUGE_CAT";
    public const string achievement_italian_pasta__osteria = "ACHIEVEMENT_ID_ITALIAN_PASTA_OSTERIA";
    public const string achievement_banana_boat_cat = "ACHIEVEMENT_ID_BANANA_BOAT_CAT";
    public const string achievement_prancing_cat = "ACHIEVEMENT_ID_PRANCING_CAT";
    public const string achievement_youre_my_cat = "ACHIEVEMENT_ID_YOURE_MY_CAT";
    public const string achievement_backflipping_cat = "ACHIEVEMENT_ID_BACKFLIPPING_CAT";
    public const string achievement_cupcake_shop__decorator = "ACHIEVEMENT_ID_CUPCAKE_SHOP_DECORATOR";
    public const string achievement_another_juggler_cat = "ACHIEVEMENT_ID_ANOTHER_JUGGLER_CAT";
    public const string achievement_ramen_restaurant__thriving = "ACHIEVEMENT_ID_RAMEN_RESTAURANT_THRIVING";
    public const string achievement_burger_joint__double = "ACHIEVEMENT_ID_BURGER_JOINT_DOUBLE";
    public const string achievement_cat_on_a_shark = "ACHIEVEMENT_ID_CAT_ON_A_SHARK";
    public const string achievement_cat_with_octopus = "ACHIEVEMENT_ID_CAT_WITH_OCTOPUS";
    public const string achievement_cat_in_trouble = "ACHIEVEMENT_ID_CAT_IN_TROUBLE";
    public const string achievement_yakitori_restaurant__amateur = "ACHIEVEMENT_ID_YAKITORI_RESTAURANT_AMATEUR";
    public const string achievement_cat_with_small_fish = "ACHIEVEMENT_ID_CAT_WITH_SMALL_FISH";
    public const string achievement_chinese_restaurant__expert = "ACHIEVEMENT_ID_CHINESE_RESTAURANT_EXPERT";
    public const string achievement_cupcake_shop__baker = "ACHIEVEMENT_ID_CUPCAKE_SHOP_BAKER";
    public const string achievement_balancing_cat = "ACHIEVEMENT_ID_BALANCING_CAT";
    public const string achievement_dancing_cats = "ACHIEVEMENT_ID_DANCING_CATS";
    public const string achievement_ramen_restaurant__establishment = "ACHIEVEMENT_ID_RAMEN_RESTAURANT_ESTABLISHMENT";
    public const string achievement_a_brown_cat_as_well = "ACHIEVEMENT_ID_A_BROWN_CAT_AS_WELL";
    public const string achievement_a_yoga_cat = "ACHIEVEMENT_ID_A_YOGA_CAT";
    public const string achievement_infatuated_haughty_cat = "ACHIEVEMENT_ID_INFATUATED_HAUGHTY_CAT";
    public const string achievement_yakitori_restaurant__gourmet = "ACHIEVEMENT_ID_YAKITORI_RESTAURANT_GOURMET";
    public const string achievement_cupcake_shop__confectioner = "ACHIEVEMENT_ID_CUPCAKE_SHOP_CONFECTIONER";
    public const string achievement_italian_pasta__bar = "ACHIEVEMENT_ID_ITALIAN_PASTA_BAR";
    public const string achievement_hotel_cat = "ACHIEVEMENT_ID_HOTEL_CAT";
    public const string achievement_cat_with_tuna = "ACHIEVEMENT_ID_CAT_WITH_TUNA";
    /// <summary>
    /// Since these members are const strings, they can serve as case labels in a switch statement
    /// or as attribute arguments, which static readonly fields could not.
    /// </summary>
    public const string achievement_a_cat_on_a_cat = "ACHIEVEMENT_ID_A_CAT_ON_A_CAT";
    public const string achievement_a_black_cat_appears = "ACHIEVEMENT_ID_A_BLACK_CAT_APPEARS";
    public const string achievement_sushi_restaurant__moderate = "ACHIEVEMENT_ID_SUSHI_RESTAURANT_MODERATE";
    public const string achievement_cat_with_fish = "ACHIEVEMENT_ID_CAT_WITH_FISH";
    public const string achievement_chinese_restaurant__advanced = "ACHIEVEMENT_ID_CHINESE_RESTAURANT_ADVANCED";
    public const string achievement_juggler_cat = "ACHIEVEMENT_ID_JUGGLER_CAT";
    public const string achievement_chinese_restaurant__moderate = "ACHIEVEMENT_ID_CHINESE_RESTAURANT_MODERATE";
    public const string achievement_handstanding_cat = "ACHIEVEMENT_ID_HANDSTANDING_CAT";
    public const string achievement_battling_cats = "ACHIEVEMENT_ID_BATTLING_CATS";
    public const string achievement_im_your_cat = "ACHIEVEMENT_ID_IM_YOUR_CAT";
    public const string achievement_oh_a_white_cat_too = "ACHIEVEMENT_ID_OH_A_WHITE_CAT_TOO";
    public const string achievement_cupcake_shop__apprentice = "ACHIEVEMENT_ID_CUPCAKE_SHOP_APPRENTICE";
    public const string achievement_happy_haughty_cat = "ACHIEVEMENT_ID_HAPPY_HAUGHTY_CAT";
    public const string achievement_more_cats_in_a_box = "ACHIEVEMENT_ID_MORE_CATS_IN_A_BOX";
    public const string achievement_italian_pasta__ristorante = "ACHIEVEMENT_ID_ITALIAN_PASTA_RISTORANTE";
    public const string achievement_windsurfing_cat = "ACHIEVEMENT_ID_WINDSURFING_CAT";
    /// <summary>
    /// lets_go has no series prefix, and neither does tada below, so not every field belongs to a
    /// restaurant series or to a cat; the value rule still applies to them unchanged.
    /// </summary>
    public const string achievement_lets_go = "ACHIEVEMENT_ID_LETS_GO";
    public const string achievement_french_restaurant__bistro = "ACHIEVEMENT_ID_FRENCH_RESTAURANT_BISTRO";
    public const string achievement_tada = "ACHIEVEMENT_ID_TADA";
    public const string achievement_french_restaurant__threestarred = "ACHIEVEMENT_ID_FRENCH_RESTAURANT_THREESTARRED";
    public const string achievement_boat_cat = "ACHIEVEMENT_ID_BOAT_CAT";
    public const string achievement_curry_restaurant__extra_hot = "ACHIEVEMENT_ID_CURRY_RESTAURANT_EXTRA_HOT";
    public const string achievement_catch_the_cat = "ACHIEVEMENT_ID_CATCH_THE_CAT";
    public const string achievement_lazy_cat = "ACHIEVEMENT_ID_LAZY_CAT";
    public const string achievement_dangerous_cats = "ACHIEVEMENT_ID_DANGEROUS_CATS";
    public const string achievement_yakitori_restaurant__glutton = "ACHIEVEMENT_ID_YAKITORI_RESTAURANT_GLUTTON";
    public const string achievement_injured_cats = "ACHIEVEMENT_ID_INJURED_CATS";
    /// <summary>
    /// Two fields with the same name would not compile, but two different names can still produce
    /// the same value under the collapsing rule. For example, burger_joint__triple and a new
    /// burger_joint_triple would both yield ACHIEVEMENT_ID_BURGER_JOINT_TRIPLE, so check the value
    /// as well as the name when adding a field.
    /// </summary>
    public const string achievement_burger_joint__triple = "ACHIEVEMENT_ID_BURGER_JOINT_TRIPLE";
    public const string achievement_sushi_restaurant__advanced = "ACHIEVEMENT_ID_SUSHI_RESTAURANT_ADVANCED";
    public const string achievement_a_pile_of_cats = "ACHIEVEMENT_ID_A_PILE_OF_CATS";
    public const string achievement_sushi_restaurant__expert = "ACHIEVEMENT_ID_SUSHI_RESTAURANT_EXPERT";
    public const string achievement_burger_joint__quadruple = "ACHIEVEMENT_ID_BURGER_JOINT_QUADRUPLE";
    public const string achievement_curry_restaurant__medium = "ACHIEVEMENT_ID_CURRY_RESTAURANT_MEDIUM";
    public const string achievement_standing_cat = "ACHIEVEMENT_ID_STANDING_CAT";
    /// <summary>
    /// The value ends in CAF, matching the field name letter for letter. String comparison with ==
    /// in C# is ordinal and case-sensitive, so any code that compares a received identifier against
    /// these constants must match this exact upper-case text.
    /// </summary>
    public const string achievement_french_restaurant__caf = "ACHIEVEMENT_ID_FRENCH_RESTAURANT_CAF";
    public const string achievement_cat_in_a_box = "ACHIEVEMENT_ID_CAT_IN_A_BOX";
    public const string achievement_stretching_cat = "ACHIEVEMENT_ID_STRETCHING_CAT";
    public const string achievement_italian_pasta__trattoria = "ACHIEVEMENT_ID_ITALIAN_PASTA_TRATTORIA";
    public const string achievement_stubborn_cats = "ACHIEVEMENT_ID_STUBBORN_CATS";
    /// <summary>
    /// This is the last member. The class has no static constructor or initialisation order to
    /// respect, so any constant can be read at any time without touching the others.
    /// </summary>
    public const string achievement_button_cat = "ACHIEVEMENT_ID_BUTTON_CAT";
}
