/*
 * Keeps the player's cash, gold, consumable counts and owned guns with their upgrade levels, as
 * one instance made by Create and reached through Instance. Cash and gold changes go to RemoteApi
 * as add or subtract requests. Each request is wrapped in TransactionBlock.BeginTransaction, with
 * a matching EndTransaction in both its success and its error callback, and the change events fire
 * only once the server answers. Cash is held locally and refreshed from each reply, while gold is
 * read from RemoteApi.cache on every access. Consumable counts sit in a dictionary seeded with
 * zero for every enum value and are written to SaveData on each change. Gun upgrades are written
 * as a DictionaryDto through SaveData or RemoteApi.
 */
namespace GameClient.PersistentData
{
	using System;
	using System.Collections.Generic;
	using System.Text;    
	using SniperRemote.Client;
	using SniperRemote.Dtos;
	using UnityEngine;

	public class PlayerInventory : ISingleton
	{
		public delegate void ModifiedCurrencyCallback();
		/// <summary>
		/// Lets internal callers reach the private SetCash, SetGold and SetGunUpgradeLevel through
		/// delegates bound in the inventory constructor, so those setters stay private on the
		/// inventory itself.
		/// </summary>
		internal class CheatInterface
		{
			public delegate void SetQuantityDelegate(int quantity);

			public delegate void SetGunUpgradeDelegate(string gunIdentifier, int level);

			private SetQuantityDelegate           m_setCashDelegate;
			private SetQuantityDelegate           m_setGoldDelegate;
			private SetGunUpgradeDelegate         m_setGunUpgradeDelegate;

			public CheatInterface(SetQuantityDelegate setCashDelegate,
								  SetQuantityDelegate setGoldDelegate,
								  SetGunUpgradeDelegate setGunUpgradeDelegate)
			{
				m_setCashDelegate = setCashDelegate;
				m_setGoldDelegate = setGoldDelegate;
				m_setGunUpgradeDelegate = setGunUpgradeDelegate;
			}

			public void                             SetCash(int quantity)
			{
				m_setCashDelegate(quantity);
			}

			public void                             SetGold(int quantity)
			{
				m_setGoldDelegate(quantity);
			}

			public void                             SetGunUpgradeLevel(string gunIdentifier, int level)
			{
				m_setGunUpgradeDelegate(gunIdentifier, level);
			}
		}

		/// <summary>
		/// Keys for the currency dictionaries sent to RemoteApi, and for reading balances back from
		/// RemoteApi.cache and from each reply.
		/// </summary>
		private const string					k_Gold = "hardCurrency";
		private const string					k_Cash = "softCurrency";

		/// <summary>
		/// SaveData keys for consumable counts; k_ConsumableKeys maps the enum values to these same
		/// strings for loading.
		/// </summary>
		private const string					k_Consumable_TacRounds = "ArmorPiercing";
		private const string					k_Consumable_Optics = "Thermal";
		private const string					k_Consumable_SlowTime = "SlowMo";

		private const string					k_ArgumentCannotBeNegative = "Argument cannot be negative.";
		private const string					k_InsufficientInventory = "Insufficient inventory.";
		
		private const char						k_ListSeparatorChar = ' ';

		private static PlayerInventory			_Instance;
		private PlayerProfile m_profile;

		/// <summary>
		/// After MakeEmptyInventoryData this holds one entry for every EConsumableType value, so
		/// indexing it by any enum value finds a key.
		/// </summary>
		private Dictionary<ConsumableManager.EConsumableType, int>
												m_consumableDict;
		/// <summary>
		/// Gun identifier to upgrade level; a key being present is what marks a gun as owned.
		/// </summary>
		private Dictionary<string, int>			m_gunUpgradeDict;

        /// <summary>
        /// Last cash balance taken from RemoteApi.cache at load or from a server reply.
        /// </summary>
        private int                             m_cash;

		/// <summary>
		/// LoadFromStorage looks up every key of m_consumableDict here, so an enum value missing
		/// from these three entries would throw KeyNotFoundException during load.
		/// </summary>
		private static readonly Dictionary<ConsumableManager.EConsumableType, string> 
												k_ConsumableKeys = new Dictionary<ConsumableManager.EConsumableType, string>
	    {
		    { ConsumableManager.EConsumableType.Optics, k_Consumable_Optics },
		    { ConsumableManager.EConsumableType.SlowTime, k_Consumable_SlowTime },
		    { ConsumableManager.EConsumableType.TacRounds, k_Consumable_TacRounds }
	    };

		private CheatInterface					m_cheatInterface;
		
		// callbacks for when cash and gold are modified
		public event                            ModifiedCurrencyCallback onModifiedCash;
		public event                            ModifiedCurrencyCallback onModifiedGold;

		/// <summary>
		/// Empty dictionaries are built first so the inventory is usable when no profile exists;
		/// LoadFromStorage then replaces them.
		/// </summary>
		private                                 PlayerInventory(PlayerProfile playerProfile, IPersistentData data)
		{
			m_profile = playerProfile;

			m_cheatInterface = new CheatInterface(SetCash,
													SetGold,
													SetGunUpgradeLevel);

			MakeEmptyInventoryData();

			if (data.ProfileExists() == true)
			{
				LoadFromStorage(data);
			}
		}

		// singleton stuff
		public static PlayerInventory Instance
		{
			get
			{
				return _Instance;
			}
		}
		/// <summary>
		/// A second call throws until Destroy has cleared _Instance.
		/// </summary>
		public static PlayerInventory Create(PlayerProfile playerProfile, IPersistentData persistentData)
		{
			if (_Instance != null)
				throw new System.InvalidOperationException("PlayerInventory already created.");

			_Instance = new PlayerInventory(playerProfile, persistentData);
			SingletonList.Add( _Instance );
			
			return _Instance;
		}
		/// <summary>
		/// Drops every cash and gold subscriber before releasing the instance, so listeners do not
		/// carry over to a later Create.
		/// </summary>
		public void Destroy()
		{
			onModifiedCash = null;
			onModifiedGold = null;
			SingletonList.Remove( _Instance );
			_Instance = null;
		}

		internal CheatInterface                  cheat
		{
			get
			{
				return m_cheatInterface;
			}
		}

		// cash
		public int                     cash
		{
			get
			{
				return m_cash;
			}
			private set
			{
				m_cash = value;
			}
		}
	    
        /// <summary>
        /// Zero is accepted and only negative amounts throw. On success the balance comes from the
        /// reply, then onSuccess runs, then onModifiedCash. On failure an error popup is shown.
        /// EndTransaction runs on either path.
        /// </summary>
        public void                             AddCash(int amount, Action onSuccess = null)
		{
			if (amount < 0)
			{
				throw new System.ArgumentException(k_ArgumentCannotBeNegative, "amount");
			}
            
			TransactionBlock.BeginTransaction();

            RemoteApi.AddCurrency(new Dictionary<string, int>() { { k_Cash, amount } }, dict =>
            {
                // Uses the server's total rather than adding locally: with m_cash 100 and amount
                // 50, a reply of 150 becomes the new cash.
                m_cash = dict.ToDictionary()[k_Cash];

                if (onSuccess != null) onSuccess();
                if (onModifiedCash != null) onModifiedCash();
                TransactionBlock.EndTransaction();
            }, x =>
            {
                ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message, "OK");
                TransactionBlock.EndTransaction();
            });
		}
	    
		/// <summary>
		/// Affordability is checked against the local cash value before any request. When it falls
		/// short, onFail runs if given; otherwise a NoCash popup receives the price and onSuccess.
		/// </summary>
		public void                             UseCash(int amount, Action onSuccess = null, Action onFail = null)
		{
			if (amount < 0)
			{
				throw new System.ArgumentException(k_ArgumentCannotBeNegative, "amount");
			}

			// Example: cash 80 and amount 100 sends nothing and takes the onFail or popup branch.
			if (amount <= cash)
			{                                
				TransactionBlock.BeginTransaction();

                RemoteApi.SubtractCurrency(new Dictionary<string, int>() { { k_Cash, amount } }, dict =>
                    {
                        m_cash = dict.ToDictionary()[k_Cash];

                        if (onSuccess != null) onSuccess();
                        if (onModifiedCash != null) onModifiedCash();

                        // Analytics record a purchase only after the server confirms the spend.
                        GameClient.Analytics.AnalyticsManager.valueStore.OnPurchaseMade();

                        TransactionBlock.EndTransaction();
                    },
                    x =>
                    {
                        ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message, "OK");
                        TransactionBlock.EndTransaction();
                    });                
			}
            else if( null != onFail )
            {
                onFail(); 
            }
			else
			{
				PopupManager.Instance.Show(global::PopupManager.EPopupType.NoCash, 
											new NoCashPopup.Context() { price = amount, onSuccessCallback = onSuccess }, true);
			}

		}
		
		// gold
		public int                              gold
		{
			get
			{
				// There is no local gold field; every read goes to RemoteApi.cache.
				return RemoteApi.cache.GetCurrency(k_Gold);
			}
		}
		
		/// <summary>
		/// Unlike AddCash, the success callback does not store the reply; gold is read from the
		/// cache instead. onSuccess may be null.
		/// </summary>
		public void                             AddGold(int amount, Action onSuccess)
		{
			if (amount < 0)
			{
				throw new System.ArgumentException(k_ArgumentCannotBeNegative, "amount");
			}

			TransactionBlock.BeginTransaction();

            RemoteApi.AddCurrency(new Dictionary<string, int>() { { k_Gold, amount } }, x =>
			{
				if (onSuccess != null) onSuccess();
				if (onModifiedGold != null) onModifiedGold();
				TransactionBlock.EndTransaction();
			}, x =>
            {
                ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message, "OK");
                TransactionBlock.EndTransaction();
            });

            // This runs as soon as the request is issued, outside the callbacks, so
            // TotalGoldEarned grows by amount whatever the server replies.
            SaveData.Instance.TotalGoldEarned += amount;
		}
		
		/// <summary>
		/// Follows UseCash, but the balance comes from the cache through gold.
		/// </summary>
		public void                             UseGold(int amount, Action onSuccess = null, Action onFail = null)
		{
			if (amount < 0)
			{
				throw new System.ArgumentException(k_ArgumentCannotBeNegative, "amount");
			}

			if (amount <= gold)
			{
				TransactionBlock.BeginTransaction();
				
				RemoteApi.SubtractCurrency(new Dictionary<string, int>() { { k_Gold, amount } }, x =>
				{
					if (onSuccess != null) onSuccess();
					if (onModifiedGold != null) onModifiedGold();

					GameClient.Analytics.AnalyticsManager.valueStore.OnPurchaseMade();
					TransactionBlock.EndTransaction();
				}, x =>
                {
                    ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message, "OK");
                    TransactionBlock.EndTransaction();
                });
			}
            else if( onFail != null )
            {
                onFail();
            }
			else
			{
				// The popup receives the shortfall: gold 30 and amount 50 passes 20.
				PopupManager.Instance.Show(PopupManager.EPopupType.NoGold, amount - gold, true);
			}
		}
		
		/// <summary>
		/// Moves cash to quantity by the difference. Example: cash 100 and target 40 calls
		/// UseCash(60); target 150 calls AddCash(50); an equal target calls AddCash(0).
		/// onModifiedCash is raised here right away, and again from the request callback once the
		/// server answers.
		/// </summary>
		private void                            SetCash(int quantity)
		{
			if (cash > quantity)
			{
				UseCash(cash - quantity, delegate(){}, null);
			}
			else
			{
				AddCash(quantity - cash, delegate(){});
			}

			if (onModifiedCash != null) onModifiedCash();
		}	
		
		/// <summary>
		/// Same difference logic as SetCash, but no event is raised here beyond the ones the
		/// request callbacks fire.
		/// </summary>
		private void                            SetGold(int quantity)
		{
			if (gold > quantity)
			{
				UseGold(gold - quantity, delegate(){}, null);
			}
			else
			{
				AddGold(quantity - gold, delegate(){});
			}            
		}

		// consumables
		public int                              GetConsumableQuantity(ConsumableManager.EConsumableType consumableType)
		{
			// Every enum value has an entry, so this indexes the dictionary directly.
			return m_consumableDict[consumableType];
		}
		
		public void                             AddConsumable(ConsumableManager.EConsumableType consumableType, int amount)
		{
			int quantity = GetConsumableQuantity(consumableType);

			SetConsumableAmount(consumableType, quantity + amount);
		}
		
		/// <summary>
		/// Throws on a negative amount, and throws InvalidOperationException when the stored count
		/// is below 1; otherwise stores count minus amount, for example 3 minus 1 giving 2.
		/// </summary>
		public void                             UseConsumable(ConsumableManager.EConsumableType consumableType, int amount = 1)
		{
			if (amount < 0)
			{
				throw new System.ArgumentException(k_ArgumentCannotBeNegative, "amount");
			}
			
			int quantity = GetConsumableQuantity(consumableType);

			if (quantity < 1)
			{
				throw new System.InvalidOperationException(k_InsufficientInventory);
			}

			SetConsumableAmount(consumableType, quantity - amount);
		}
		
		public void                             ClearConsumable(ConsumableManager.EConsumableType consumableType)
		{
			SetConsumableAmount(consumableType, 0);
		}
		
		/// <summary>
		/// The switch picks the save key. Any enum value other than the three listed returns
		/// without touching memory or SaveData, so both stores change together or not at all.
		/// </summary>
		private void                            SetConsumableAmount(ConsumableManager.EConsumableType consumableType, int quantity)
		{
			string saveData;

			switch (consumableType)
			{
			case ConsumableManager.EConsumableType.Optics:

				saveData = k_Consumable_Optics;
				break;

			case ConsumableManager.EConsumableType.SlowTime:

				saveData = k_Consumable_SlowTime;
				break;

			case ConsumableManager.EConsumableType.TacRounds:

				saveData = k_Consumable_TacRounds;
				break;

			default:
				return;
			}
						
			m_consumableDict[consumableType] = quantity;
			SaveData.Instance.SetInt(saveData, quantity);
		}

		// gun list and upgrades
		public void                             AddGun(string name)
		{
			// Sets the level to 0 even for a gun already owned, then writes the whole collection
			// through SaveData.
			m_gunUpgradeDict[name] = 0;
            
            var gunListDto = GetGunCollectionDto();
			SaveData.Instance.SetGunCollection(gunListDto);
		}

		/// <summary>
		/// Identifiers come back in the dictionary's enumeration order.
		/// </summary>
		public List<string>                     GetOwnedGunList()
		{
			List<string> gunList = new List<string>(m_gunUpgradeDict.Count);

			foreach (var gunData in m_gunUpgradeDict)
			{
				gunList.Add(gunData.Key);
			}
				
			return gunList;
		}				
		
		public int                              GetNumOwnedGuns()
		{
			return m_gunUpgradeDict.Count;
		}

		public bool                             IsGunOwned(string gunIdentifier)
		{
			return m_gunUpgradeDict.ContainsKey(gunIdentifier);
		}

		/// <summary>
		/// Returns 0 both for an unowned gun and for an owned gun with no upgrades.
		/// </summary>
		public int                              GetGunUpgrades(string gunIdentifier)
		{
			int upgrades;

			if (m_gunUpgradeDict.TryGetValue(gunIdentifier, out upgrades) == false)
				return 0;

			return upgrades;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a gun not owned. Raises the level by one and saves
		/// through RemoteApi.SaveGunCollection, where AddGun and SetGunUpgradeLevel go through
		/// SaveData.
		/// </summary>
		public void                             UpgradeGunStat(string gunIdentifier)
		{
			int upgrade = m_gunUpgradeDict[gunIdentifier];

			upgrade++;

			m_gunUpgradeDict[gunIdentifier] = upgrade;

			RemoteApi.SaveGunCollection(GetGunCollectionDto());
		}

		/// <summary>
		/// Returns without saving for a gun not owned; otherwise stores level as given, with no
		/// range check, and writes the collection through SaveData.
		/// </summary>
		private void                            SetGunUpgradeLevel(string gunIdentifier, int level)
		{
			int outLevel;

			if (m_gunUpgradeDict.TryGetValue(gunIdentifier, out outLevel) == false)
				return;

			outLevel = level;

			if (m_gunUpgradeDict.ContainsKey(gunIdentifier))
			{
				m_gunUpgradeDict[gunIdentifier] = outLevel;
			}

			SaveData.Instance.SetGunCollection(GetGunCollectionDto());
		}

		/// <summary>
		/// Joins the gun identifiers with a space between them only: three guns a, b and c give "a
		/// b c", and no guns give an empty string.
		/// </summary>
		private string                          MakeGunListString()
		{
			StringBuilder stringBuilder = new StringBuilder(256);

			foreach(var keyValue in m_gunUpgradeDict)
			{
				if (stringBuilder.Length != 0)
					stringBuilder.Append(k_ListSeparatorChar);

				stringBuilder.Append(keyValue.Key);
			}

			return stringBuilder.ToString();
		}

        private DictionaryDto<int>              GetGunCollectionDto()
        {
            return new DictionaryDto<int>(m_gunUpgradeDict);
        }

		// profile and persistence
		private void                            MakeEmptyInventoryData()
		{
			// Enum.GetValues yields every EConsumableType value, and each one gets a zero count.
			ConsumableManager.EConsumableType[] consumableTypes = (ConsumableManager.EConsumableType[])Enum.GetValues(typeof(ConsumableManager.EConsumableType));

			m_consumableDict = new Dictionary<ConsumableManager.EConsumableType, int>(consumableTypes.Length);
			
			foreach(ConsumableManager.EConsumableType consumableType in consumableTypes)
			{
				m_consumableDict.Add(consumableType, 0);
			}
			
			// create gun/upgrade list
			m_gunUpgradeDict = new Dictionary<string, int>();
		}

		/// <summary>
		/// Gun upgrades go through SaveData.Instance, while the three consumable counts go to the
		/// saveData argument.
		/// </summary>
		private void                            SaveAllInventory(ISaveData saveData)
		{		
			// gun list/upgrades
			StringBuilder stringBuilder = new StringBuilder(256);

			foreach(var keyValue in m_gunUpgradeDict)
			{
				if (stringBuilder.Length != 0)
					stringBuilder.Append(k_ListSeparatorChar);

				stringBuilder.Append(keyValue.Key);
			}
            
			SaveData.Instance.SetGunCollection(GetGunCollectionDto());

			// consumable counts
			saveData.SetInt(k_Consumable_TacRounds, m_consumableDict[ConsumableManager.EConsumableType.TacRounds]);
			saveData.SetInt(k_Consumable_SlowTime, m_consumableDict[ConsumableManager.EConsumableType.SlowTime]);
			saveData.SetInt(k_Consumable_Optics, m_consumableDict[ConsumableManager.EConsumableType.Optics]);
		}

	    /// <summary>
	    /// Guns and cash come from RemoteApi.cache, and consumable counts from saved data, with the
	    /// current zero as the default. A new dictionary is filled because adding to
	    /// m_consumableDict while enumerating it would throw InvalidOperationException.
	    /// </summary>
	    private void                            LoadFromStorage(IPersistentData data)
		{
			SaveDataGetter saveDataGetter = new SaveDataGetter(data);

			m_gunUpgradeDict = RemoteApi.cache.gunCollection;

            m_cash = RemoteApi.cache.GetCurrency(k_Cash);
            
			// consumables
			Dictionary<ConsumableManager.EConsumableType, int> consumableDict = new Dictionary<ConsumableManager.EConsumableType, int>(m_consumableDict.Count);

			foreach (var keyValue in m_consumableDict)
			{
				string consumalbeKey = k_ConsumableKeys[keyValue.Key];
				int consumableAmount = saveDataGetter.GetInt(consumalbeKey, keyValue.Value);
				
				consumableDict.Add(keyValue.Key, consumableAmount);
			}

			m_consumableDict = consumableDict;
		}

		/// <summary>
		/// Lazily yields the pieces between separators and skips empty ones unless yieldEmpty is
		/// set. "a  b" gives "a","b", or "a","","b" with yieldEmpty. A leading separator gives a
		/// leading "" only with yieldEmpty, while a trailing separator never gives a trailing "",
		/// and an empty string yields nothing.
		/// </summary>
		private static IEnumerable<string>       Split(string s, char separator, bool yieldEmpty = false)
		{
			int start = 0;

			while (start < s.Length)
			{
				int end = s.IndexOf(separator, start);

				if (end == -1)
					end = s.Length;

				if (end > start || yieldEmpty)
					yield return s.Substring(start, end - start);

				start = end + 1;
			}
		}
	}
}
