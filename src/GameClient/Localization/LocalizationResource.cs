using System;
using HfxLocalization;

namespace GameClient.Localization
{
	/// <summary>
	/// One string table file of a localization, named relative to the application's assets, and its format
	/// </summary>
	[Serializable]
	public class LocalizationResource
	{
		public string name;
		public ELocalizationResourceType type;
	}
}
