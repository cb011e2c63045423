namespace GameClient.PersistentData
{
	/// <summary>
	/// Reads stored values by key.
	/// </summary>
	public interface IKeyValueStore
	{
		string GetValue(string key);
	}
}
