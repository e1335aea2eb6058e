namespace Game.Lib
{
	/// <summary>
	/// Codes of tutorial steps that point at an object placed by code. GameUtils.CreateTutorialTag
	/// names a tag "TutorialTag_" + code, and a tutorial window showing the step of that code
	/// (CommonTutorialWindow) points at it. The MD collaboration's stage-select explanation has seven
	/// steps; steps 1, 4 and 7 point at the first dish, the level-10 present box and the 100-stamp
	/// dish.
	/// </summary>
	public enum TutorialTagId
	{
		McOeuvre_Explanation1 = 201,
		McOeuvre_Explanation4 = 204,
		McOeuvre_Explanation7 = 207,
	}
}
