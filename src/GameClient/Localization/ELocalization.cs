namespace GameClient.Localization
{
	/// <summary>
	/// The languages the game can be localized into (see LocalizationLoader.ChooseBestLocalization)
	/// </summary>
	public enum ELocalization
	{
		english,
		french,
		german,
		spanish,
		italian,
		portuguese,
		russian,
		japanese,
		korean,
	}
}
