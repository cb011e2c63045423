namespace GameClient.PersistentData
{
	/// <summary>
	/// A storage medium for the player's data: a key-value store that can also be written.
	/// </summary>
	public interface IPersistentData : IKeyValueStore
	{
		void SetValue(string key, string value);
		bool ProfileExists();
	}
}
