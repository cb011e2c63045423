namespace GameClient.PersistentData
{
	/// <summary>
	/// Typed writes to the save data.
	/// </summary>
	public interface ISaveData
	{
		void SetInt(string name, int value);
	}
}
