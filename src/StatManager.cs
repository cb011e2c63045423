/*
 * Singleton that keeps an integer count for each stat in statDataList, loaded from the remote
 * player stat cache and saved through SaveData. Each StatModel reports changes to onStatChanged,
 * adds up a per-mission Delta, and runs and then removes threshold callbacks once its count
 * reaches them. Threshold registrations made before an instance exists are queued on OnInitialized
 * and replayed after Init loads the stats. OnMissionStart zeroes the deltas, and OnMissionEnd
 * sends the positive ones to SaveData.
 */
using System;
using SniperRemote.Client;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/*
 * The Stat Manager keeps track of values and notifies subscibers of updates and threshold
 * 
 * Stats values are stored indexed by the StatData ID
 */

public class StatManager : FlowSingleton, ISingleton
{	
    private const string k_statsKeyString = "Player Stats";

	public delegate void InitializedCallback();
	
	/// <summary>
	/// Static, so callers can subscribe before any instance exists. It is cleared when the instance
	/// is destroyed.
	/// </summary>
	public static InitializedCallback OnInitialized;

    public delegate void StatReachedCallback(int count);

    
    [Serializable]    
    public class StatModel
    {
        private StatManager m_Manager;
        public System.Action<int> onStatChanged;
        /// <summary>
        /// Running sum of changes since the last OnMissionStart. It also includes the initial
        /// assignment made during LoadStats.
        /// </summary>
        public int Delta;
        
		private int m_Count;
        
        public List<ThresholdCallback> callbacks = new List<ThresholdCallback>();
        public int dataIndex;
        
        public bool initialized;
        
        public StatModel(int index, StatManager manager)
        {
            dataIndex = index;
            m_Manager = manager;
        }
        
        public StatData data {get{return m_Manager.statDataList[dataIndex];}}
        
        public int count {
            get {
                return m_Count;
            }
            set {
                // Setting the same value does nothing, so no event or callback fires.
                if (value != m_Count) {
                    if(onStatChanged != null)
                    {
                        onStatChanged(value - m_Count);
                    }
                    
                    Delta += value - m_Count;
                    m_Count = value;
                    for(int i =0; i <callbacks.Count; i++)
                    {
                        // Callbacks are checked only after initialized is set, so the count
                        // assigned during LoadStats before that flag fires none. Each fired
                        // callback receives the new count and is removed, and i steps back so the
                        // next one is not skipped.
                        if(initialized && callbacks[i].threshold <= count)
                        {
                            callbacks[i].callback(count);
                            callbacks.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting count to 0 runs the setter, so onStatChanged sees a negative change and Delta
        /// drops, before the callbacks are cleared.
        /// </summary>
        public void Reset()
        {
            count = 0;
            callbacks.Clear();
        }
    }
    
    public class ThresholdCallback
    {
        public int threshold;
        public StatReachedCallback callback;
    }
   
   
	private Dictionary<string, StatModel> m_statLookup;
    
    public List<StatData> statDataList;

    public bool reportStatChanges;

    public List<KeyValuePair<string, KeyValuePair<string, int>>> leaderboardList = new List<KeyValuePair<string, KeyValuePair<string, int>>>();
    
    /// <summary>
    /// Returns null for an unknown ID instead of throwing, but throws if LoadStats never built the
    /// lookup.
    /// </summary>
    public StatModel this[string id] {
        get {
            if (m_statLookup.ContainsKey(id)) {
                return m_statLookup[id];
            }
            return null;
        }
        private set{
            m_statLookup[id] = value;
        }
    }

    
    public IEnumerable<StatModel> AllStats()
    {
        foreach(var stat in m_statLookup.Values)
        {
            yield return stat;
        }
    }
    
    [Serializable]
    private class StatStorage {
        public string statID;
        public int count;
        
        public StatStorage(string id, int statCount) {
            statID = id;
            count = statCount;
        }
    }
    
    [Serializable] 
    private struct StatStorageWrapper {
        public List<StatStorage> list;
        
        public StatStorageWrapper(List<StatStorage> storageList) {
            list = storageList;
        }
    }
    
    /// <summary>
    /// Registers the threshold at once when an instance exists; otherwise the registration waits
    /// until Init raises OnInitialized.
    /// </summary>
    public static void AddStatThresholdEvent(string type, int threshold, StatReachedCallback callback)
    {
        if (Instance != null)
        {
            Instance._AddStatThresholdEvent(type, threshold, callback);
        }
        else
        {
            OnInitialized += () => Instance._AddStatThresholdEvent(type, threshold, callback);
        }

    }
    
    /// <summary>
    /// If the stat already meets the threshold, the callback runs at once and is not stored; for
    /// example, count 10 with threshold 5 calls it with 10. Requires type to be a loaded stat ID.
    /// </summary>
    private void _AddStatThresholdEvent(string type, int threshold, StatReachedCallback callback)
    {
        var stat = this[type];
        if (stat.count >= threshold)
        {
            callback(stat.count);
        }
        else
        {
            stat.callbacks.Add(new ThresholdCallback { threshold = threshold, callback = callback });
        }
    }
    
    /// <summary>
    /// Clearing first makes SaveStats save 0 for every stat. LoadStats then builds new models, so
    /// existing threshold callbacks and onStatChanged subscribers on the old models are dropped.
    /// </summary>
    public void ResetStats()
    {
        m_statLookup.Clear();
        SaveStats();
        LoadStats();
    }

    public void OnMissionStart()
    {
        foreach(var stat in m_statLookup.Values)
        {
            stat.Delta=0;
        }
    }
    
    /// <summary>
    /// Sends only positive deltas, keyed by stat ID, and passes true as the second SetPlayerStats
    /// argument, where SaveStats passes false.
    /// </summary>
    public void OnMissionEnd()
    {
        var Deltas = new Dictionary<string,int>(m_statLookup.Count);
        foreach(var stat in m_statLookup.Values)
        {
            if(stat.Delta>0)
            {
                Deltas[stat.data.statID] = stat.Delta;
            }
        }
        SaveData.Instance.SetPlayerStats(Deltas, true);
    }

    /// <summary>
    /// Returns without building the lookup if SaveData is missing. Stats missing from the remote
    /// cache start at 0 and trigger one save, so newly added StatData entries get written.
    /// </summary>
    private void LoadStats()
    {
        if (SaveData.Instance == null) {
            return;
        }
        m_statLookup = new Dictionary<string, StatModel>();
        // load stats from save data into stat lookup
        // initialize and populate stat lookup
        Dictionary<string, int> storageList = RemoteApi.cache.playerStatDictionary;


        if(storageList == null) {
            storageList = new Dictionary<string, int>();
        }
        bool statAdded = false;
        for (int index = 0; index < statDataList.Count; index++)
        {
            var data = statDataList[index];
            StatModel stat = new StatModel(index, this);
            int localizedCount;
            if (storageList.TryGetValue(data.statID, out localizedCount))
            {
                stat.count = localizedCount;
            }
            else
            {
                stat.count = 0;
                statAdded = true;
            }
            stat.initialized = true;
            m_statLookup[data.statID] = stat;
        }

        if (statAdded)
        {
            SaveStats();
        }
    }
    
    public void SaveStats()
    {
        var statDictionary = new Dictionary<string,int>(statDataList.Count);
        // Stat IDs with no model are saved as 0.
        statDataList.ForEach(x => statDictionary[x.statID] = m_statLookup.ContainsKey(x.statID) ? m_statLookup[x.statID].count : 0);          
        SaveData.Instance.SetPlayerStats(statDictionary, false);
    }
    

    /// <summary>
    /// A second instance destroys its own GameObject and stops. The first one registers itself and
    /// loads stats before raising OnInitialized, so deferred threshold events find the stats they
    /// need.
    /// </summary>
    protected override void Init()
    {
        if (Instance != null && Instance != this) {
            Destroy (gameObject);
            return;
        } else {
            Instance = this;
        }
        
        SingletonList.Add(Instance);
        
        LoadStats();

        if (OnInitialized != null)
        {
            OnInitialized();
        }

        
        SingletonHost.Instance.Subsume(gameObject, true);
    }

    public static StatManager Instance; 
	
    /// <summary>
    /// Clearing OnInitialized drops any threshold registrations still waiting for an instance.
    /// </summary>
    public void Destroy()
    {
		OnInitialized = null;
        SingletonList.Remove(Instance);
        Instance = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy();
    }
}
