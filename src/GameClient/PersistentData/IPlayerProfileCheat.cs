namespace GameClient.PersistentData
{
	/// <summary>
	/// The debug flags of the player profile.
	/// </summary>
	public interface IPlayerProfileCheat
	{
		bool godMode { get; }
		bool unlimitedTime { get; }

		void SetGodMode(bool enable);
		void SetUnlimitedTime(bool enable);
	}
}
