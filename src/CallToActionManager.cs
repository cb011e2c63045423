/*
 * Tracks named call-to-action alerts, each pairing a visibility condition with a saved seen flag,
 * and groups them into aggregate lists whose visible members can be counted. All state lives in
 * static dictionaries filled by RegisterAlert, RegisterCounter and AddAlertToAggregateList. The
 * Get* methods return delegates that re-read that state each time they run. SetAlertSeen and
 * SetAlertUpdated change a flag and then push every seen flag to the remote API through Save. Load
 * merges saved flags from the remote cache and then fires onLoadedCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameClient.Analytics;
using SniperRemote.Dtos;
using SniperRemote.Client;

public static class CallToActionManager
{
	public delegate void AlertCallback();

	/// <summary>
	/// An alert is visible only while it is unseen and its condition returns true; every flag
	/// change calls saveCallback, which the manager sets to Save.
	/// </summary>
	public class Alert
	{
		public string key;
		public AlertMarker.AlertUpdate alert;
		public bool seen;
		public Action saveCallback;

		public bool IsVisible()
		{
			return seen == false && alert(); 
		}

		public void AlertUpdated()
		{
			seen = false;
			saveCallback();
		}
		
		public void SetSeen()
		{
			seen = true;
			saveCallback();
		}
	}

	const string k_SaveDataKey = "CallToActionAlerts";

	private static Dictionary<string, Alert> s_alerts = new Dictionary<string, Alert>();
	private static Dictionary<string, AlertMarker.CounterUpdate> s_counters = new Dictionary<string, AlertMarker.CounterUpdate>();

	/// <summary>
	/// Maps a list name to its member alerts, keyed by alert name; the same Alert object can sit in
	/// several lists and in s_alerts, so a flag change shows everywhere.
	/// </summary>
	private static Dictionary<string, Dictionary<string, Alert>> s_aggregateLists = new Dictionary<string, Dictionary<string, Alert> >();

	private static bool Loaded = false;

	private static object LogKey = "CallToActionManager";

	public static event AlertCallback onLoadedCallback;

	public static void Clear()
	{
		s_alerts.Clear();
		s_counters.Clear();
		s_aggregateLists.Clear();
		onLoadedCallback = null;
	}

	/// <summary>
	/// Re-registering a name only swaps the condition and keeps the seen flag, so state restored by
	/// Load survives; the named aggregate list is joined whenever one is given.
	/// </summary>
	public static void RegisterAlert(string name, AlertMarker.AlertUpdate alert, string aggregateListName = "" )
	{
		Alert item = null;
		bool newAlert = false;

		if(s_alerts.TryGetValue(name, out item) == false)
		{
			item = new Alert();
			item.key = name;
			item.saveCallback = Save;
			s_alerts.Add(name, item);
			newAlert = true;
		}

		item.alert = alert;

		if(string.IsNullOrEmpty(aggregateListName) == false)
		{
			Dictionary<string, Alert> container = null;
			if(s_aggregateLists.TryGetValue(aggregateListName, out container) == false)
			{
				container = new Dictionary<string, Alert>();
				s_aggregateLists.Add(aggregateListName, container);
			}

			container[name] = item;
		}
	}

	public static void RegisterCounter(string name, AlertMarker.CounterUpdate counter, string aggregateListName = "")
	{
		// A counter joins a list only on its first registration with a list name. Its wrapper
		// Alert lives only in that list and not in s_alerts, so SetAlertSeen never marks it, and
		// it shows whenever the count is above zero.
		if(s_counters.ContainsKey(name) == false && string.IsNullOrEmpty(aggregateListName) == false)
		{
			Dictionary<string, Alert> container = null;
			if(s_aggregateLists.TryGetValue(aggregateListName, out container) == false)
			{
				container = new Dictionary<string, Alert>();
				s_aggregateLists.Add(aggregateListName, container);
			}

			Alert alert = new Alert() {
				saveCallback = Save,
				key = name,
				alert = () => 
				{
					int ctr = counter();
					return ( 0 < ctr );
				}
			};
			container[name] = alert;
		}

		// This replaces the delegate that GetCounterUpdate returns, but an aggregate wrapper keeps
		// the counter from its first registration.
		s_counters[name] = counter;
	}

	public static void AddAlertToAggregateList(string alertName, string aggregateListName)
	{
		Dictionary<string, Alert> container = null;
		if(s_aggregateLists.TryGetValue(aggregateListName, out container) == false)
		{
			container = new Dictionary<string, Alert>();
			s_aggregateLists.Add(aggregateListName, container);
		}

		Alert alert = null;
		// Placeholder with no condition yet; a later RegisterAlert reuses it and fills in the
		// condition.
		if(s_alerts.TryGetValue(alertName, out alert) == false)
		{
			alert = new Alert();
			alert.key = alertName;
			alert.saveCallback = Save;
			s_alerts.Add(alertName, alert);
		}

		container[alertName] = alert;
	}

	public static AlertMarker.CounterUpdate GetAggregateCounter(string name)
	{
		Dictionary<string, Alert> aggregateList = null;
		// A missing list gets a fresh dictionary that is never stored, so this counter stays at
		// zero even if the list is created later.
		if(s_aggregateLists.TryGetValue(name, out aggregateList) == false)
		{
			aggregateList = new Dictionary<string, Alert>();
		}

		// Recounts on every call: three members, one already seen and one whose condition is
		// false, give 1.
		return () => 
		{
			int ctr = 0;
			foreach(Alert alert in aggregateList.Values)
			{
				if(alert.IsVisible())
				{
					ctr ++;
				}
			}

			return ctr;
		};
	}

	public static AlertMarker.CounterUpdate GetCounterUpdate(string name)
	{
		AlertMarker.CounterUpdate counter = null;
		if(s_counters.TryGetValue(name, out counter))
		{
			return counter;
		}

		return () => 
		{
			return 0;
		};
	}

	public static AlertMarker.AlertUpdate GetAlertUpdate(string name)
	{
		Alert alert = null;
		if(s_alerts.TryGetValue(name, out alert))
		{
			//Since this delegate could be stored in an AlertMarker, 
			//We want an up-to-date test of its visibility.
			return () => 
			{ 
				return alert.IsVisible();
			};
		}

		return () => { return false; };
	}

	public static void SetAlertUpdated(string name)
	{
		Alert alert = null;
		if(s_alerts.TryGetValue(name, out alert))
		{
			alert.AlertUpdated();
		}
	}

	public static void SetAlertSeen(string name)
	{
		Alert alert = null;
		if(s_alerts.TryGetValue(name, out alert))
		{
			alert.SetSeen();
		}
	}

	public static AlertCallback GetViewCallback(string name)
	{
		Alert alert = null;
		if(s_alerts.TryGetValue(name, out alert))
		{
			// Bound to this alert instance; an unknown name returns null, so callers must check
			// before invoking.
			return alert.SetSeen;
		}

		return null;
	}

	public static AlertCallback GetUpdateCallback(string name)
	{
		Alert alert = null;
		if(s_alerts.TryGetValue(name, out alert))
		{
			return alert.AlertUpdated;
		}

		return null;
	}

	public static bool WasAlertSeen(string name)
	{
		Alert alert = null;
		return ( s_alerts.TryGetValue(name, out alert) && alert.seen );
	}

	public static bool IsAlertVisible(string name)
	{
		Alert alert = null;
		return ( s_alerts.TryGetValue(name, out alert) && alert.IsVisible() );
	}

	public static void Save()
	{
		// Seen is stored as 1 and unseen as 0 for every entry, including placeholders from Load,
		// so flags for alerts not registered this session are kept.
		Dictionary<string, int> data = new Dictionary<string, int>(s_alerts.Count);
		foreach(KeyValuePair<string, Alert> item in s_alerts)
		{
			data[item.Key] = ( item.Value.seen ? 1 : 0);
		}

		RemoteApi.SaveCallToActionAlerts(new DictionaryDto<int>(data));
	}

	public static void Load()
	{
		// Only cached names are touched: registered alerts missing from the cache keep their flag,
		// and any non-zero value counts as seen.
		Dictionary<string, int> data = RemoteApi.cache.callToActionAlerts;
		foreach(KeyValuePair<string, int> item in data)
		{
			if(s_alerts.ContainsKey(item.Key))
			{
				s_alerts[item.Key].seen = (item.Value == 0 ? false : true);
			}
			else
			{
				// Entry for a saved name that is not registered yet; RegisterAlert later reuses it
				// and keeps this flag.
				Alert alert = new Alert();
				alert.key = item.Key;
				alert.saveCallback = Save;
				alert.seen = (item.Value == 0 ? false : true);
				s_alerts.Add(item.Key, alert);
			}
		}

		Loaded = true;

		if(onLoadedCallback != null)
			onLoadedCallback();
	}
}
