// Stand-in for the game server client (SniperRemote.Client.RemoteApi); the server is not rebuilt, its side is kept in this process, its accounts in a file in the persistent data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using SniperRemote.Dtos;
using SniperRemote.Dtos.KeyValueStore;
using SniperRemote.Dtos.PlayerLoadoutStore;
using SniperRemote.Dtos.Store;
using UnityEngine;

namespace SniperRemote.Client
{
	/// <summary>
	/// The client's calls, answered by the server's side kept here. Each request is served on a
	/// later frame, by a coroutine on a hidden runner object: the server then changes the player's
	/// record (cache) and calls the success or the failure callback. The server's data is read
	/// from the folder named by SNIPER_SERVER_DATA, else "ServerData" beside the program; its
	/// accounts are kept in a file in the persistent data folder, read on connecting and written
	/// after each answer.
	/// </summary>
	public static class RemoteApi
	{
		private const string k_ServerDataSetting = "SNIPER_SERVER_DATA";
		private const string k_ServerDataFolder = "ServerData";
		private const string k_StorePacksName = "store_packs";
		private const string k_CardsName = "cards";
		private const string k_UsersName = "users";
		private const string k_AccountsFile = "ServerAccounts.json";
		private const int k_CloseNormal = 1000;
		private const int k_CardStoreSize = 3;
		private const int k_CardStoreStock = 5;
		private const int k_CardPriceFactor = 10;
		private const int k_RandomSeed = 1;

		private static readonly JsonSerializerOptions k_JsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			IgnoreReadOnlyProperties = true,
			Converters = { new TableConverter() },
		};

		private static readonly Dictionary<string, Action<string>> s_initHandlers = new Dictionary<string, Action<string>>();
		private static readonly Dictionary<string, RemoteCache> s_accounts = new Dictionary<string, RemoteCache>();
		private static readonly List<PlayerLoadoutDto> s_playerLoadouts = new List<PlayerLoadoutDto>();
		private static readonly System.Random s_random = new System.Random(k_RandomSeed);

		private static RemoteCache s_cache = new RemoteCache(null);
		private static string s_deviceId;
		private static bool s_isConnected;
		private static bool s_connecting;
		private static int s_connection;
		private static int s_pendingCount;
		private static Runner s_runner;

		/// <summary>
		/// Raised when the connection closes: whether the client asked for it, a close code and a
		/// message.
		/// </summary>
		public static event Action<bool, int, string> connectionClosedEvent;
		public static event Action sessionRecoveryBeginEvent;
		public static event Action<bool> sessionRecoveryEndEvent;
		public static event Action responsePendingBeginEvent;
		public static event Action responsePendingEndEvent;

		public static RemoteCache cache
		{
			get { return s_cache; }
		}

		public static bool isConnected
		{
			get { return s_isConnected; }
		}

		#region Connection
		public static void RegisterInitHandler(string name, Action<string> handler)
		{
			s_initHandlers[name] = handler;
		}

		public static void DeregisterInitHandler(string name)
		{
			s_initHandlers.Remove(name);
		}

		/// <summary>
		/// Starts connecting and returns true, or returns false while connected or connecting. On a
		/// later frame the player's record becomes the cache, each registered init handler gets
		/// the server's data of its name, and onSuccess gets the user id.
		/// </summary>
		public static bool ConnectAnonymous(string url, string deviceId, Action<string> onSuccess, Action<int, string> onFail)
		{
			if (s_isConnected || s_connecting)
			{
				return false;
			}

			s_connecting = true;
			int connection = ++s_connection;
			Deliver(() =>
			{
				if (connection != s_connection)
				{
					return;
				}
				s_connecting = false;

				if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(deviceId))
				{
					onFail(400, "A server URL and a device id are needed to connect.");
					return;
				}

				Dictionary<string, string> initData = new Dictionary<string, string>(s_initHandlers.Count);
				foreach (string name in s_initHandlers.Keys)
				{
					string json = ReadServerData(name);
					if (json == null)
					{
						onFail(500, "The server has no data named " + name + ".");
						return;
					}
					initData[name] = json;
				}

				LoadAccounts();
				RemoteCache account;
				if (!s_accounts.TryGetValue(deviceId, out account))
				{
					account = RemoteCache.NewPlayer(MakeUserId(deviceId));
					s_accounts[deviceId] = account;
				}
				SetLeaderboardUrls(account, url);

				s_deviceId = deviceId;
				s_cache = account;
				s_isConnected = true;

				foreach (KeyValuePair<string, string> pair in initData)
				{
					Action<string> handler;
					if (s_initHandlers.TryGetValue(pair.Key, out handler))
					{
						handler(pair.Value);
					}
				}
				onSuccess(account.userId);
			});
			return true;
		}

		/// <summary>
		/// Closes the connection, or drops a connection attempt under way.
		/// </summary>
		public static void Disconnect()
		{
			s_connecting = false;
			++s_connection;
			if (!s_isConnected)
			{
				return;
			}

			s_isConnected = false;
			if (connectionClosedEvent != null)
			{
				connectionClosedEvent(true, k_CloseNormal, "The client closed the connection.");
			}
		}

		public static void GooglePlayGameServiceSignIn(SocialSignInRequestDto request, Action<SocialSignInResponseDto> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				onFail(new FailResponse(503, "Google Play Games sign-in is not available."));
			});
		}

		public static void SyncTimeToServer(Action onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				onSuccess();
			});
		}

		/// <summary>
		/// Replaces the player's record with a new player's, keeping the user id.
		/// </summary>
		public static void DeleteSave(Action<bool> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				RemoteCache account = RemoteCache.NewPlayer(s_cache.userId);
				account.leaderboardUrlGetopScore = s_cache.leaderboardUrlGetopScore;
				account.leaderboardUrlGetScore = s_cache.leaderboardUrlGetScore;
				s_accounts[s_deviceId] = account;
				s_cache = account;
				onSuccess(true);
			});
		}
		#endregion

		#region Currencies and experience
		/// <summary>
		/// Adds each amount to its currency; onSuccess gets every balance.
		/// </summary>
		public static void AddCurrency(Dictionary<string, int> amounts, Action<DictionaryDto<int>> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				if (!AllNonNegative(amounts))
				{
					onFail(new FailResponse(400, "Currency amounts cannot be negative."));
					return;
				}
				foreach (KeyValuePair<string, int> pair in amounts)
				{
					s_cache.currencies[pair.Key] = s_cache.GetCurrency(pair.Key) + pair.Value;
				}
				onSuccess(new DictionaryDto<int>(s_cache.currencies));
			});
		}

		/// <summary>
		/// Takes each amount from its currency, or nothing at all when any balance is short;
		/// onSuccess gets every balance.
		/// </summary>
		public static void SubtractCurrency(Dictionary<string, int> amounts, Action<DictionaryDto<int>> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				if (!AllNonNegative(amounts))
				{
					onFail(new FailResponse(400, "Currency amounts cannot be negative."));
					return;
				}
				foreach (KeyValuePair<string, int> pair in amounts)
				{
					if (s_cache.GetCurrency(pair.Key) < pair.Value)
					{
						onFail(new FailResponse(400, "Not enough " + pair.Key + "."));
						return;
					}
				}
				foreach (KeyValuePair<string, int> pair in amounts)
				{
					s_cache.currencies[pair.Key] = s_cache.GetCurrency(pair.Key) - pair.Value;
				}
				onSuccess(new DictionaryDto<int>(s_cache.currencies));
			});
		}

		public static void AddExperience(int amount, Action<bool> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				if (amount < 0)
				{
					onFail(new FailResponse(400, "Experience cannot be negative."));
					return;
				}
				s_cache.xp += amount;
				onSuccess(true);
			});
		}
		#endregion

		#region PVP
		/// <summary>
		/// Opens a PVP session with the medals at stake (the change a loss would make).
		/// </summary>
		public static void BeginPVPSession(WageredTrophiesDto wager, Action<bool> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				s_cache.pvpSessionOpen = true;
				s_cache.wageredMedals = wager.wageredTrophies;
				s_cache.medalsAtSessionBegin = s_cache.medals;
				onSuccess(true);
			});
		}

		/// <summary>
		/// Closes the open PVP session with the player's new rank.
		/// </summary>
		public static void EndPVPSession(PvPSubmitScoreRankDto rank, Action<bool> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				if (!s_cache.pvpSessionOpen)
				{
					onFail(new FailResponse(409, "No PVP session is open."));
					return;
				}
				EndSession(rank);
				onSuccess(true);
			});
		}

		/// <summary>
		/// Closes a PVP session left open by a quit with the given rank; onSuccess gets whether
		/// there was one.
		/// </summary>
		public static void CheckForQuitAndDisconnect(PvPSubmitScoreRankDto rank, Action<bool> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				bool quit = s_cache.pvpSessionOpen;
				if (quit)
				{
					EndSession(rank);
				}
				onSuccess(quit);
			});
		}

		public static void AddPlayerLoadout(PlayerLoadoutDto loadout)
		{
			Send(null, () =>
			{
				s_playerLoadouts.Add(loadout);
			});
		}

		/// <summary>
		/// A loadout some player of the tier has used, picked at random.
		/// </summary>
		public static void GetPlayerLoadout(int tier, Action<PlayerLoadoutDto> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				List<PlayerLoadoutDto> loadouts = s_playerLoadouts.FindAll(x => x.Tier == tier);
				if (loadouts.Count == 0)
				{
					onFail(new FailResponse(404, "No loadout is stored for tier " + tier + "."));
					return;
				}
				onSuccess(loadouts[s_random.Next(loadouts.Count)]);
			});
		}
		#endregion

		#region Profiles
		public static void SetAvatar(AvatarDto avatar, Action<bool> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				s_cache.MyAvatar = avatar;
				onSuccess(true);
			});
		}

		/// <summary>
		/// The user's avatar; a user who never set one gets an empty avatar.
		/// </summary>
		public static void GetAvatar(string userId, Action<AvatarDto> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				RemoteCache account = FindUser(userId);
				if (account == null)
				{
					onFail(new FailResponse(404, "No user " + userId + "."));
					return;
				}
				onSuccess(account.MyAvatar ?? new AvatarDto());
			});
		}

		/// <summary>
		/// The profiles of the known users among those asked for.
		/// </summary>
		public static void GetProfiles(UserIdListDto users, Action<UserProfilesDto> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				List<PlayerProfileDto> profiles = new List<PlayerProfileDto>();
				foreach (string userId in users.userIds)
				{
					RemoteCache account = FindUser(userId);
					if (account != null)
					{
						profiles.Add(new PlayerProfileDto
						{
							Tier = account.tier,
							Medals = account.medals,
							HighestMedals = account.highestMedals,
							MatchesWon = account.matchesWon,
						});
					}
				}
				onSuccess(new UserProfilesDto { playerProfiles = profiles.ToArray() });
			});
		}
		#endregion

		#region Saved data
		public static void SaveGunCollection(DictionaryDto<int> guns)
		{
			Send(null, () =>
			{
				Replace(s_cache.gunCollection, guns.ToDictionary());
			});
		}

		/// <summary>
		/// With force the entries replace the whole collection; without, they replace only the
		/// cards they name.
		/// </summary>
		public static void SaveCardCollection(DictionaryDto<ClientSharedModels.CardCollectionEntry> cards, bool force)
		{
			Send(null, () =>
			{
				if (force)
				{
					s_cache.cardCollection.Clear();
				}
				foreach (KeyValuePair<string, ClientSharedModels.CardCollectionEntry> pair in cards.ToDictionary())
				{
					s_cache.cardCollection[pair.Key] = new ClientSharedModels.CardCollectionEntry
					{
						Count = pair.Value.Count,
						TotalAcquired = pair.Value.TotalAcquired,
						Level = pair.Value.Level,
						Index = pair.Value.Index,
					};
				}
			});
		}

		public static void SetDeckConfiguration(DeckConfigurationDto deck)
		{
			Send(null, () =>
			{
				s_cache.deckConfigurations = Configure(s_cache.deckConfigurations, deck);
			});
		}

		public static void SetGearConfiguration(DeckConfigurationDto loadout)
		{
			Send(null, () =>
			{
				s_cache.gearConfigurations = Configure(s_cache.gearConfigurations, loadout);
			});
		}

		public static void SetEquippedGuns(EquippedGunsDto guns)
		{
			Send(null, () =>
			{
				s_cache.equippedGuns = new EquippedGunsDto
				{
					EquippedSniperRifleName = guns.EquippedSniperRifleName,
					EquippedAssaultRifleName = guns.EquippedAssaultRifleName,
					EquippedShotgunName = guns.EquippedShotgunName,
				};
			});
		}

		public static void SaveChallenges(ChallengeDto challenges)
		{
			Send(null, () =>
			{
				s_cache.activeChallenges = new List<ChallengeDto.ChallengeData>(challenges.ActiveChallenges);
				s_cache.completedChallenges = new List<string>(challenges.CompletedChallenges);
			});
		}

		public static void SaveCallToActionAlerts(DictionaryDto<int> alerts)
		{
			Send(null, () =>
			{
				Replace(s_cache.callToActionAlerts, alerts.ToDictionary());
			});
		}

		public static void SaveStats(PlayerStatDto stats)
		{
			Send(null, () =>
			{
				foreach (PlayerStatDto.PlayerStatDtoEntry entry in stats.Entries)
				{
					int value;
					s_cache.playerStatDictionary.TryGetValue(entry.StatName, out value);
					s_cache.playerStatDictionary[entry.StatName] = stats.Increase ? value + entry.Value : entry.Value;
				}
			});
		}

		public static void SaveDate(DateDto date)
		{
			Send(null, () =>
			{
				s_cache.dates[date.Key] = new DateTime(date.DateInTicks);
			});
		}

		public static void SaveTimer(TimerDto timer)
		{
			Send(null, () =>
			{
				s_cache.timers[timer.Key] = TimeSpan.Parse(timer.TimeSpanString, CultureInfo.InvariantCulture);
			});
		}

		/// <summary>
		/// The cache holds the value at once; the server's answer comes on a later frame.
		/// </summary>
		public static void StoreKeyValue(StoreValueRequest request, Action<StoreValueResponse> onSuccess, Action<FailResponse> onFail)
		{
			if (request.key != null)
			{
				s_cache.gameValues[request.key] = request.value;
			}
			Send(onFail, () =>
			{
				if (request.key == null)
				{
					onFail(new FailResponse(400, "A key is needed."));
					return;
				}
				onSuccess(new StoreValueResponse());
			});
		}

		/// <summary>
		/// Removes every stored key that starts with the prefix; an empty prefix removes them all.
		/// </summary>
		public static void RemoveMultipleKeys(RemoveMultipleKeysByPrefixRequest request, Action<RemoveMultipleKeysResponse> onSuccess, Action<FailResponse> onFail)
		{
			if (request.prefix != null)
			{
				List<string> keys = new List<string>(s_cache.gameValues.Keys);
				foreach (string key in keys)
				{
					if (key.StartsWith(request.prefix, StringComparison.Ordinal))
					{
						s_cache.gameValues.Remove(key);
					}
				}
			}
			Send(onFail, () =>
			{
				if (request.prefix == null)
				{
					onFail(new FailResponse(400, "A prefix is needed."));
					return;
				}
				onSuccess(new RemoveMultipleKeysResponse());
			});
		}
		#endregion

		#region Card store
		/// <summary>
		/// Today's card offer, made anew once the last one has expired.
		/// </summary>
		public static void GetCardStoreData(Action<CardStoreDto> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				CardStoreDto store = CurrentCardStore();
				if (store == null)
				{
					onFail(new FailResponse(500, "The server has no card data."));
					return;
				}
				onSuccess(store);
			});
		}

		/// <summary>
		/// Takes the cards from the offer; each one raises the card's price. The player pays
		/// through SubtractCurrency before buying.
		/// </summary>
		public static void BuyCard(string cardName, int amount, Action<CardStoreDto> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				CardStoreDto store = CurrentCardStore();
				CardStoreDto.CardOffer offer = store == null ? null : Array.Find(store.cards, x => x.Name == cardName);
				if (offer == null)
				{
					onFail(new FailResponse(404, "The card " + cardName + " is not on offer."));
					return;
				}
				if (amount < 1 || amount > offer.AmountLeft)
				{
					onFail(new FailResponse(400, "Only " + offer.AmountLeft + " of " + cardName + " are left."));
					return;
				}
				offer.AmountLeft -= amount;
				offer.CurrentPrice += offer.CostIncrease * amount;
				onSuccess(store);
			});
		}
		#endregion

		#region Purchases
		public static void GetProductList(Action<GetProductListResponse> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				GetPackResponse[] packs = ReadStorePacks();
				if (packs == null)
				{
					onFail(new FailResponse(500, "The server has no store packs."));
					return;
				}
				onSuccess(new GetProductListResponse { productIds = Array.ConvertAll(packs, x => x.productId) });
			});
		}

		public static void GetStorePackInfo(GetPackRequest request, Action<GetPackResponse> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				GetPackResponse pack = FindPack(request.productId);
				if (pack == null)
				{
					onFail(new FailResponse(404, "No store pack " + request.productId + "."));
					return;
				}
				onSuccess(pack);
			});
		}

		/// <summary>
		/// Authorises buying a known product and remembers it until it is cancelled.
		/// </summary>
		public static void BeginPurchase(BeginPurchaseRequest request, Action<BeginPurchaseResponse> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				if (FindPack(request.productId) == null)
				{
					onFail(new FailResponse(404, "No store pack " + request.productId + "."));
					return;
				}
				s_cache.authorisedPurchases[request.productId] = request.gainsHash;
				onSuccess(new BeginPurchaseResponse());
			});
		}

		public static void CancelPurchase(CancelPurchaseRequest request, Action<bool> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				if (!s_cache.authorisedPurchases.Remove(request.productId))
				{
					onFail(new FailResponse(404, "No purchase of " + request.productId + " was begun."));
					return;
				}
				onSuccess(true);
			});
		}

		/// <summary>
		/// Grants a product only for a store transaction that was paid; the store never reports
		/// one, so every transaction is refused and nothing is granted.
		/// </summary>
		public static void ValidateTransactionId(ValidateTransactionIdRequest request, Action<ValidateTransactionIdResponse> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				onFail(new FailResponse(402, "No paid store transaction " + request.ubiTransactionId + "."));
			});
		}

		/// <summary>
		/// Giving products without payment is refused.
		/// </summary>
		public static void DevelopmentGiveProduct(GiveProductRequest request, Action<ValidateTransactionIdResponse> onSuccess, Action<FailResponse> onFail)
		{
			Send(onFail, () =>
			{
				onFail(new FailResponse(403, "Products are not given without payment."));
			});
		}
		#endregion

		#region Server side
		/// <summary>
		/// Serves the request on a later frame when connected; otherwise it fails, or is dropped
		/// when it has no failure callback.
		/// </summary>
		private static void Send(Action<FailResponse> onFail, Action serve)
		{
			Deliver(() =>
			{
				if (s_isConnected)
				{
					serve();
				}
				else if (onFail != null)
				{
					onFail(new FailResponse(503, "Not connected to the server."));
				}
			});
		}

		private static void Deliver(Action serve)
		{
			if (s_runner == null)
			{
				// Answers still waiting on a destroyed runner are lost with it.
				s_pendingCount = 0;
				s_connecting = false;
				GameObject runnerObject = new GameObject("RemoteApi");
				UnityEngine.Object.DontDestroyOnLoad(runnerObject);
				s_runner = runnerObject.AddComponent<Runner>();
			}

			if (s_pendingCount++ == 0 && responsePendingBeginEvent != null)
			{
				responsePendingBeginEvent();
			}
			s_runner.StartCoroutine(DeliverLater(serve));
		}

		private static IEnumerator DeliverLater(Action serve)
		{
			yield return null;

			if (--s_pendingCount == 0 && responsePendingEndEvent != null)
			{
				responsePendingEndEvent();
			}
			serve();
			if (s_isConnected)
			{
				File.WriteAllText(AccountsPath(), JsonSerializer.Serialize(s_accounts, k_JsonOptions));
			}
		}

		private static string AccountsPath()
		{
			return Path.Combine(Application.persistentDataPath, k_AccountsFile);
		}

		/// <summary>
		/// The accounts as the server's file holds them; none before the file is first written.
		/// </summary>
		private static void LoadAccounts()
		{
			s_accounts.Clear();
			string path = AccountsPath();
			if (!File.Exists(path))
			{
				return;
			}
			foreach (KeyValuePair<string, RemoteCache> pair in JsonSerializer.Deserialize<Dictionary<string, RemoteCache>>(File.ReadAllText(path), k_JsonOptions))
			{
				s_accounts[pair.Key] = pair.Value;
			}
		}

		private static void EndSession(PvPSubmitScoreRankDto rank)
		{
			s_cache.pvpSessionOpen = false;
			s_cache.wageredMedals = 0;
			s_cache.medals = Math.Max(0, rank.trophies);
			s_cache.tier = rank.tier;
			s_cache.highestTier = Math.Max(s_cache.highestTier, Math.Max(rank.highestTier, rank.tier));
			s_cache.highestMedals = Math.Max(s_cache.highestMedals, s_cache.medals);
			if (s_cache.medals > s_cache.medalsAtSessionBegin)
			{
				s_cache.matchesWon++;
			}
		}

		private static CardStoreDto CurrentCardStore()
		{
			DateTime now = s_cache.ServerTime;
			if (s_cache.cardStore != null && now.Ticks < s_cache.cardStore.expiry)
			{
				return s_cache.cardStore;
			}

			string json = ReadServerData(k_CardsName);
			if (json == null)
			{
				return null;
			}
			ServerCards data = JsonSerializer.Deserialize<ServerCards>(json, k_JsonOptions);
			List<ServerCard> eligible = new List<ServerCard>();
			foreach (List<ServerCard> list in new List<ServerCard>[] { data.DeploymentCardData, data.UnitCardData })
			{
				if (list != null)
				{
					eligible.AddRange(list.FindAll(x => x.Available && x.Tier <= Math.Max(1, s_cache.tier)));
				}
			}

			// The offer turns daily through the eligible cards.
			int count = Math.Min(k_CardStoreSize, eligible.Count);
			int first = eligible.Count == 0 ? 0 : (int)(now.Date.Ticks / TimeSpan.TicksPerDay % eligible.Count);
			CardStoreDto.CardOffer[] offers = new CardStoreDto.CardOffer[count];
			for (int i = 0; i < count; i++)
			{
				ServerCard card = eligible[(first + i) % eligible.Count];
				offers[i] = new CardStoreDto.CardOffer
				{
					Name = card.Name,
					CurrentPrice = card.compensationValue * k_CardPriceFactor,
					AmountLeft = k_CardStoreStock,
					CostIncrease = card.compensationValue,
				};
			}
			s_cache.cardStore = new CardStoreDto { expiry = now.Date.AddDays(1).Ticks, cards = offers };
			return s_cache.cardStore;
		}

		private static GetPackResponse[] ReadStorePacks()
		{
			string json = ReadServerData(k_StorePacksName);
			return json == null ? null : JsonSerializer.Deserialize<StorePacks>(json, k_JsonOptions).packs;
		}

		private static GetPackResponse FindPack(string productId)
		{
			GetPackResponse[] packs = ReadStorePacks();
			return packs == null ? null : Array.Find(packs, x => x.productId == productId);
		}

		/// <summary>
		/// The server's data of that name, or null when it has none.
		/// </summary>
		internal static string ReadServerData(string name)
		{
			string folder = Environment.GetEnvironmentVariable(k_ServerDataSetting);
			if (string.IsNullOrEmpty(folder))
			{
				folder = Path.Combine(AppContext.BaseDirectory, k_ServerDataFolder);
			}
			string path = Path.Combine(folder, name + ".json");
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		/// <summary>
		/// The user's account, else the server's record of a player who plays elsewhere (those the
		/// leaderboards list), or null.
		/// </summary>
		private static RemoteCache FindUser(string userId)
		{
			foreach (RemoteCache account in s_accounts.Values)
			{
				if (account.userId == userId)
				{
					return account;
				}
			}
			string users = ReadServerData(k_UsersName);
			return users == null ? null : Array.Find(JsonSerializer.Deserialize<RemoteCache[]>(users, k_JsonOptions), x => x.userId == userId);
		}

		private static string MakeUserId(string deviceId)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(deviceId));
			return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
		}

		/// <summary>
		/// The leaderboards are served by the web services at the server URL's host.
		/// </summary>
		private static void SetLeaderboardUrls(RemoteCache account, string url)
		{
			Uri uri;
			string root = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.GetLeftPart(UriPartial.Authority) : url.TrimEnd('/');
			account.leaderboardUrlGetopScore = root + "/leaderboard/top?count={0}";
			account.leaderboardUrlGetScore = root + "/leaderboard/score?userId={0}";
		}

		private static bool AllNonNegative(Dictionary<string, int> amounts)
		{
			foreach (int amount in amounts.Values)
			{
				if (amount < 0)
				{
					return false;
				}
			}
			return true;
		}

		private static void Replace(Dictionary<string, int> target, Dictionary<string, int> source)
		{
			target.Clear();
			foreach (KeyValuePair<string, int> pair in source)
			{
				target[pair.Key] = pair.Value;
			}
		}

		/// <summary>
		/// Sets one deck's card indices, growing the table when the deck or its size is new.
		/// </summary>
		private static int[,] Configure(int[,] table, DeckConfigurationDto deck)
		{
			int rows = Math.Max(table.GetLength(0), deck.DeckIndex + 1);
			int columns = Math.Max(table.GetLength(1), deck.CardIndices.Length);
			int[,] result = table;
			if (rows != table.GetLength(0) || columns != table.GetLength(1))
			{
				result = new int[rows, columns];
				for (int i = 0; i < rows; i++)
				{
					for (int j = 0; j < columns; j++)
					{
						result[i, j] = (i < table.GetLength(0) && j < table.GetLength(1)) ? table[i, j] : -1;
					}
				}
			}
			for (int j = 0; j < columns; j++)
			{
				result[deck.DeckIndex, j] = j < deck.CardIndices.Length ? deck.CardIndices[j] : -1;
			}
			return result;
		}

		/// <summary>
		/// A deck or gear table (RemoteCache's configurations) in the accounts file: an array of rows.
		/// </summary>
		private sealed class TableConverter : JsonConverter<int[,]>
		{
			public override int[,] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
			{
				int[][] rows = JsonSerializer.Deserialize<int[][]>(ref reader, options);
				int[,] table = new int[rows.Length, rows.Length == 0 ? 0 : rows[0].Length];
				for (int i = 0; i < rows.Length; i++)
				{
					for (int j = 0; j < rows[i].Length; j++)
					{
						table[i, j] = rows[i][j];
					}
				}
				return table;
			}

			public override void Write(Utf8JsonWriter writer, int[,] value, JsonSerializerOptions options)
			{
				writer.WriteStartArray();
				for (int i = 0; i < value.GetLength(0); i++)
				{
					writer.WriteStartArray();
					for (int j = 0; j < value.GetLength(1); j++)
					{
						writer.WriteNumberValue(value[i, j]);
					}
					writer.WriteEndArray();
				}
				writer.WriteEndArray();
			}
		}

		/// <summary>
		/// The hidden object whose coroutines deliver the answers.
		/// </summary>
		private sealed class Runner : MonoBehaviour
		{
		}

		private sealed class ServerCard
		{
			public string Name;
			public bool Available;
			public int Tier;
			public int compensationValue;
		}

		private sealed class ServerCards
		{
			public List<ServerCard> DeploymentCardData;
			public List<ServerCard> UnitCardData;
		}

		private sealed class StorePacks
		{
			public GetPackResponse[] packs;
		}
		#endregion
	}
}
