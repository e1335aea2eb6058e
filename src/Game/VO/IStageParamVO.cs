namespace Game.VO
{
/// <summary>
/// IsOperationDisable returns true when the stage is locked.
/// </summary>
public interface IStageParamVO
{
	/// <summary>
	/// ロックされているかチェック
	/// </summary>
	/// <returns>ロック中orアンロック済み</returns>
	bool IsOperationDisable();
}
}
