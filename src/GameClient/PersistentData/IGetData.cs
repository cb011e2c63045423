namespace GameClient.PersistentData
{
	/// <summary>
	/// Typed reads from the save data (SaveDataGetter); callers use the class itself.
	/// </summary>
	public interface IGetData
	{
	}
}
