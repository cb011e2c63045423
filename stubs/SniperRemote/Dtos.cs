// Stand-in for the game server client's data transfer objects (SniperRemote.Dtos.*) and the settings type the scripts name: the fields they read and write.
using System;
using System.Collections.Generic;

namespace SniperRemote.Dtos
{
	/// <summary>
	/// A string-keyed dictionary as it travels to and from the server. It keeps its own copy of the
	/// entries, so later changes to the caller's dictionary do not reach it.
	/// </summary>
	[Serializable]
	public class DictionaryDto<T>
	{
		public List<string> keys = new List<string>();
		public List<T> values = new List<T>();

		public DictionaryDto(Dictionary<string, T> dictionary)
		{
			foreach (KeyValuePair<string, T> pair in dictionary)
			{
				keys.Add(pair.Key);
				values.Add(pair.Value);
			}
		}

		public Dictionary<string, T> ToDictionary()
		{
			Dictionary<string, T> result = new Dictionary<string, T>(keys.Count);
			for (int i = 0; i < keys.Count; i++)
			{
				result[keys[i]] = values[i];
			}
			return result;
		}
	}

	[Serializable]
	public class AvatarDto
	{
		public bool IsFemale;
		public int AvatarIndex;
		public int ThemeIndex;
		public int Ethnicity;

		public int HeadIndex;
		public int ScarfIndex;
		public int BodyIndex;
		public int ArmsIndex;
		public int BeltIndex;
		public int LegsIndex;

		public int HeadLiveryIndex;
		public int ScarfLiveryIndex;
		public int BodyLiveryIndex;
		public int ArmsLiveryIndex;
		public int BeltLiveryIndex;
		public int LegsLiveryIndex;

		public bool IsGenericHead;
		public bool IsGenericCape;
		public bool IsGenericBody;
		public bool IsGenericArms;
		public bool IsGenericBelt;
		public bool IsGenericLegs;
	}

	[Serializable]
	public class PvPSubmitScoreRankDto
	{
		public int tier;
		public int highestTier;
		public int trophies;
		public int wageredTrophies;
		public string userName;
		public int extraDataCountryEnum;
	}

	[Serializable]
	public class WageredTrophiesDto
	{
		public int wageredTrophies;
	}

	[Serializable]
	public class ChallengeDto
	{
		[Serializable]
		public class ChallengeData
		{
			public string ChallengeName;
			public int Difficulty;
			public int Progress;
			public int Threshold;
		}

		public List<ChallengeData> ActiveChallenges;
		public List<string> CompletedChallenges;
	}

	public static class ClientSharedModels
	{
		[Serializable]
		public class CardCollectionEntry
		{
			public int Count;
			public int TotalAcquired;
			public int Level;
			public int Index;
		}
	}

	[Serializable]
	public class DeckConfigurationDto
	{
		public int DeckIndex;
		public int[] CardIndices;
	}

	[Serializable]
	public class CardStoreDto
	{
		[Serializable]
		public class CardOffer
		{
			public string Name;
			public int CurrentPrice;
			public int AmountLeft;
			public int CostIncrease;
		}

		/// <summary>
		/// When the offer ends, in DateTime ticks of server time.
		/// </summary>
		public long expiry;
		public CardOffer[] cards;
	}

	[Serializable]
	public class UserIdListDto
	{
		public string[] userIds;
	}

	[Serializable]
	public class UserProfilesDto
	{
		public PlayerProfileDto[] playerProfiles;
	}

	[Serializable]
	public class PlayerProfileDto
	{
		public int Tier;
		public int Medals;
		public int HighestMedals;
		public int MatchesWon;
	}

	[Serializable]
	public class TimerDto
	{
		public string Key;
		/// <summary>
		/// TimeSpan.ToString's constant format, e.g. 1.02:03:04.
		/// </summary>
		public string TimeSpanString;
	}

	[Serializable]
	public class DateDto
	{
		public string Key;
		public long DateInTicks;
	}

	[Serializable]
	public class EquippedGunsDto
	{
		public string EquippedSniperRifleName;
		public string EquippedAssaultRifleName;
		public string EquippedShotgunName;
	}

	[Serializable]
	public class PlayerStatDto
	{
		[Serializable]
		public class PlayerStatDtoEntry
		{
			public string StatName;
			public int Value;
		}

		/// <summary>
		/// True adds each value to the stored stat; false replaces it.
		/// </summary>
		public bool Increase;
		public List<PlayerStatDtoEntry> Entries;
	}

	[Serializable]
	public class SocialSignInRequestDto
	{
		public string id;
	}

	[Serializable]
	public class SocialSignInResponseDto
	{
	}
}

namespace SniperRemote.Dtos.Configuration
{
	[Serializable]
	public class PhotonSettingsDto
	{
		public string appId;
	}
}

namespace SniperRemote.Dtos.KeyValueStore
{
	[Serializable]
	public class StoreValueRequest
	{
		public string key;
		public string value;
	}

	[Serializable]
	public class StoreValueResponse
	{
	}

	[Serializable]
	public class RemoveMultipleKeysByPrefixRequest
	{
		public string prefix;
	}

	[Serializable]
	public class RemoveMultipleKeysResponse
	{
	}
}

namespace SniperRemote.Dtos.PlayerLoadoutStore
{
	[Serializable]
	public class PlayerLoadoutDto
	{
		public int Tier;
		public int PlayerLevel;
		public int Medals;
		public string[] DeployableCards;
		public int[] DeployableCardLevels;
		public string[] GearCards;
		public int[] GearCardLevels;
		public string GunName;
		public int GunLevel;
	}
}

namespace SniperRemote.Dtos.Store
{
	[Serializable]
	public class BeginPurchaseRequest
	{
		public string productId;
		public int gainsHash;
	}

	[Serializable]
	public class BeginPurchaseResponse
	{
	}

	[Serializable]
	public class CancelPurchaseRequest
	{
		public string productId;
	}

	[Serializable]
	public class GetPackRequest
	{
		public string productId;
	}

	/// <summary>
	/// A store pack: type 1 consumable, 2 durable; lt/ld the title and description, lc the currency
	/// code, fp the formatted price.
	/// </summary>
	[Serializable]
	public class GetPackResponse
	{
		public string productId;
		public int type;
		public string lt;
		public string ld;
		public string lc;
		public string fp;
		public double price;
	}

	[Serializable]
	public class GetProductListResponse
	{
		public string[] productIds;
	}

	[Serializable]
	public class GiveProductRequest
	{
		public string productId;
		public int quantity;
	}

	[Serializable]
	public class ValidateTransactionIdRequest
	{
		public string ubiTransactionId;
	}

	[Serializable]
	public class ValidateTransactionIdResponse
	{
		public DictionaryDto<int> gainsDict;
	}
}

namespace SniperRemote.Settings
{
	/// <summary>
	/// Named by a using alias in the scripts; nothing of it is used.
	/// </summary>
	public class ChatSettings
	{
	}
}
