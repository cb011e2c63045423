// Stand-in for the game server client's cache (RemoteApi.cache): one player's record as the server keeps it (in this process and in its accounts file).
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using SniperRemote.Dtos;

namespace SniperRemote.Client
{
	/// <summary>
	/// The connected player's data. The server's answers change it when they arrive, so the scripts
	/// read what the server holds; a new player's record (NewPlayer) is at tier 0 and owns and has
	/// equipped only the starting rifle of the server's player data.
	/// </summary>
	public class RemoteCache
	{
		private const int k_DeckCount = 3;
		private const int k_DeckSize = 4;
		private const int k_GearLoadoutCount = 3;
		private const int k_GearLoadoutSize = 3;
		private const string k_PlayerDataName = "player";
		private const string k_StartingRifleMember = "StartingSniperRifle";

		public int xp;
		public int tier;
		public int highestTier;
		public int medals;
		public int wageredMedals;

		public EquippedGunsDto equippedGuns = new EquippedGunsDto
		{
			EquippedSniperRifleName = string.Empty,
			EquippedAssaultRifleName = string.Empty,
			EquippedShotgunName = string.Empty,
		};
		public AvatarDto MyAvatar;
		public List<ChallengeDto.ChallengeData> activeChallenges = new List<ChallengeDto.ChallengeData>();
		public List<string> completedChallenges = new List<string>();
		public Dictionary<string, int> callToActionAlerts = new Dictionary<string, int>();
		public Dictionary<string, int> gunCollection = new Dictionary<string, int>();
		public Dictionary<string, ClientSharedModels.CardCollectionEntry> cardCollection = new Dictionary<string, ClientSharedModels.CardCollectionEntry>();
		/// <summary>
		/// Card indices per deck and slot; -1 is an empty slot.
		/// </summary>
		public int[,] deckConfigurations = EmptyConfigurations(k_DeckCount, k_DeckSize);
		public int[,] gearConfigurations = EmptyConfigurations(k_GearLoadoutCount, k_GearLoadoutSize);
		public Dictionary<string, DateTime> dates = new Dictionary<string, DateTime>();
		public Dictionary<string, TimeSpan> timers = new Dictionary<string, TimeSpan>();
		public Dictionary<string, int> playerStatDictionary = new Dictionary<string, int>();

		/// <summary>
		/// Format templates: {0} takes the number of entries, or the quoted user id.
		/// </summary>
		public string leaderboardUrlGetopScore;
		public string leaderboardUrlGetScore;

		// Kept by the server only.
		[JsonInclude]
		internal string userId;
		[JsonInclude]
		internal int highestMedals;
		[JsonInclude]
		internal int medalsAtSessionBegin;
		[JsonInclude]
		internal int matchesWon;
		[JsonInclude]
		internal bool pvpSessionOpen;
		[JsonInclude]
		internal Dictionary<string, int> currencies = new Dictionary<string, int>();
		[JsonInclude]
		internal Dictionary<string, string> gameValues = new Dictionary<string, string>();
		[JsonInclude]
		internal Dictionary<string, int> authorisedPurchases = new Dictionary<string, int>();
		[JsonInclude]
		internal CardStoreDto cardStore;

		[JsonConstructor]
		internal RemoteCache(string userId)
		{
			this.userId = userId;
		}

		/// <summary>
		/// A new player's record: it owns and has equipped the starting rifle of the server's player data.
		/// </summary>
		internal static RemoteCache NewPlayer(string userId)
		{
			RemoteCache account = new RemoteCache(userId);
			string player = RemoteApi.ReadServerData(k_PlayerDataName);
			if (player != null)
			{
				using (JsonDocument document = JsonDocument.Parse(player))
				{
					JsonElement rifle;
					if (document.RootElement.TryGetProperty(k_StartingRifleMember, out rifle))
					{
						account.gunCollection[rifle.GetString()] = 0;
						account.equippedGuns.EquippedSniperRifleName = rifle.GetString();
					}
				}
			}
			return account;
		}

		/// <summary>
		/// The server's clock, in UTC.
		/// </summary>
		public DateTime ServerTime
		{
			get { return DateTime.UtcNow; }
		}

		public int GetCurrency(string name)
		{
			int amount;
			currencies.TryGetValue(name, out amount);
			return amount;
		}

		/// <summary>
		/// The stored value, or null when the key was never stored.
		/// </summary>
		public string GetGameValue(string key)
		{
			string value;
			gameValues.TryGetValue(key, out value);
			return value;
		}

		private static int[,] EmptyConfigurations(int count, int size)
		{
			int[,] result = new int[count, size];
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < size; j++)
				{
					result[i, j] = -1;
				}
			}
			return result;
		}
	}
}
