/*
 * Displays a leaderboard backed by two HTTP requests. On transition in it fetches the top scores
 * and the user's own position; each request raises a shared counter and the blocking popup, and
 * every completion, success or error, goes through RemoteCallsComplete. When the counter returns
 * to zero it requests the user's profile, and Refresh rebuilds the filter, range and listing from
 * the fetched data. Rows come from a pool of prefab instances created once in Awake.
 */
using JsonFx.Json;
using SniperRemote.Client;
using SniperRemote.Dtos;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LeaderboardScreen : FrontEndMenu
{
    //Nested Types
    public enum LeaderboardFilter
    {
        Players,
        Clans,
    }
    public enum LeaderboardRange
    {
        Local,
        Global,
    }

    /// <summary>
    /// Shape of one entry in the top-score response as read by JsonFx; the field names must match
    /// the JSON keys.
    /// </summary>
    private class HoustonLeaderboardData
    {
        public string federated_id;
        public long score;
        public string name;
        public string date;
        public HoustonLeaderBoardExtraData extra;
        public string country;
        public string group;
    }

    /// <summary>
    /// Holds the numeric flag code that UpdateLeaderboardListing turns into a nationality flag
    /// sprite.
    /// </summary>
    private class HoustonLeaderBoardExtraData
    {
        public int flag;
    }

    private class HoustonLeaderboardScoreData
    {
        public string federated_id;
        public long score;
        public string name;
        public string date;
        public int position;
    }


    //Constants   
    private const int k_maxListings = 200;
	private const string k_seasonTimerKey = "PvPSeasonTimer";

    //Designer Fields
    public PlayerProfileController profileController;

    [SerializeField]
	private List<HighlightableButton> m_filterButtons;

	[SerializeField]
	private ChoiceDisplay m_leaderboardRangeChoice;

	[SerializeField]
	private Text m_leaderboardRangeText;

	[SerializeField]
	private Text m_leaderboardFilterText;

	[SerializeField]
	private Text m_seasonNameText;

	[SerializeField]
	private Text m_seasonTimer;

	[SerializeField]
	private List<Text> m_topFivePlayerNames;

	[SerializeField]
	private List<Text> m_topFivePlayerTrophies;

	[SerializeField]
	private Transform m_listingRoot;

	[SerializeField]
	private LeaderboardItem m_leaderboardItemPrefab;

	//Data Members
	private string[] k_rangeStrings = new string[]
	{
		"Local",
		"200"
	};

	/// <summary>
	/// Indexed by the LeaderboardFilter value, as k_rangeStrings is by LeaderboardRange, so both
	/// orders must follow the enums; Global is shown as "200".
	/// </summary>
	private string[] k_filterStrings = new string[]
	{
		"Players",
		"Clans"
	};

    private LeaderboardFilter currentFilter;
    private LeaderboardRange currentRange;
    private Stack<LeaderboardItem> itemPool = new Stack<LeaderboardItem>(); 
    private List<LeaderboardItem> currentListing = new List<LeaderboardItem>(); 
    private HoustonLeaderboardData[] m_LeaderboardData;
    /// <summary>
    /// Number of requests still pending; RemoteCallsComplete acts only when it falls back to zero.
    /// </summary>
    private int activeRemoteCalls = 0;
    private HoustonLeaderboardScoreData[] m_LeaderboarPostionData;

    //Lifecycle
    void Awake()
    {
        currentFilter = LeaderboardFilter.Players;
        currentRange = LeaderboardRange.Global;

        // Sizes the scroll content to hold every pooled row: a 40-unit row gives a height of 8000.
        Rect r = m_leaderboardItemPrefab.GetComponent<RectTransform>().rect;
        Vector2 size = m_listingRoot.GetComponent<RectTransform>().sizeDelta;
        size.y = r.height * k_maxListings;
        m_listingRoot.GetComponent<RectTransform>().sizeDelta = size;

        // The pool holds k_maxListings rows, the same count requested from the server in
        // GetLeaderboarData.
        for (int i = 0; i < k_maxListings; ++i)
        {
            LeaderboardItem item = Instantiate(m_leaderboardItemPrefab, m_listingRoot) as LeaderboardItem;
            RectTransform t = item.GetComponent<RectTransform>();
            t.localScale = Vector3.one;
            var p = t.localPosition;
            p.z = 0.0f;
            t.localPosition = p;
            itemPool.Push(item);
        }
    }

	void Update()
	{
		if(!FlowManager.Rebooting)
		{
			TimeSpan time = TimeManager.Instance.GetTime(k_seasonTimerKey);
			// 3 days, 4 hours and 5 minutes show as "3 days 04:05".
			m_seasonTimer.text = string.Format("{0} days {1}:{2}", time.Days, time.Hours.ToString("00"), time.Minutes.ToString("00"));
		}
	}

	public override IEnumerator OnTransitionIn()
    {
        yield return base.OnTransitionIn();
        
        GetLeaderboarData();
        GetUserLeaderboardPosition();
    }

    private void GetLeaderboarData()
    {
        // The counter and popup are raised before the request starts, so the popup stays up until
        // this request completes.
        ++activeRemoteCalls;
        BlockingAsyncTaskPopup.Instance.IncrementTaskCount();
        string url = string.Copy(SniperRemote.Client.RemoteApi.cache.leaderboardUrlGetopScore);
        // Formats the cached URL template with the listing count as its first argument.
        url = string.Format(url, k_maxListings.ToString());
        UnityWebRequest request = UnityWebRequest.Get(url);
        StartCoroutine(ProcessWebRequest(request, ParseAndPopulateLeaderboardData, RemoteCallsComplete));
    }

    private void ParseAndPopulateLeaderboardData(string responseTxt)
    {
        JsonReader jsonReader = new JsonReader(responseTxt);
        // Parsing calls RemoteCallsComplete itself, since ProcessWebRequest passes it only as the
        // error path.
        m_LeaderboardData = jsonReader.Deserialize<HoustonLeaderboardData[]>();
        RemoteCallsComplete();
    }

    private void GetUserLeaderboardPosition()
    {
        ++activeRemoteCalls;
        BlockingAsyncTaskPopup.Instance.IncrementTaskCount();
        string url = string.Copy(SniperRemote.Client.RemoteApi.cache.leaderboardUrlGetScore);
        url = string.Format(url, "\"" + LoginManager.Instance.userId + "\"");
        UnityWebRequest request = UnityWebRequest.Get(url);
        StartCoroutine(ProcessWebRequest(request, ParseAndPopulateLeaderboardPositionData, RemoteCallsComplete));
    }

    private void GetUserProfiles(string[] userIds)
    {
        UserIdListDto dto = new UserIdListDto();
        dto.userIds = userIds;

        RemoteApi.GetProfiles(dto, OnGetUserProfilesSuccess, OnGetUserProfilesFailResponse);
    }

    private void OnGetUserProfilesSuccess(UserProfilesDto playerProfiles)
    {
        foreach (var profile in playerProfiles.playerProfiles)
        {

        }
    }

    private void OnGetUserProfilesFailResponse(FailResponse x)
    {
        ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message, "OK");
    }

    private void ParseAndPopulateLeaderboardPositionData(string responseTxt)
    {
        JsonReader jsonReader = new JsonReader(responseTxt);
        m_LeaderboarPostionData = jsonReader.Deserialize<HoustonLeaderboardScoreData[]>();
        RemoteCallsComplete();
    }

    void RemoteCallsComplete()
    {
        if (BlockingAsyncTaskPopup.Instance != null)
        {
            BlockingAsyncTaskPopup.Instance.DecrementTaskCount();
        }

        --activeRemoteCalls;
        if (activeRemoteCalls == 0)
        {
            // Runs once both requests have finished, whether each succeeded or failed; a failed
            // request leaves its array at its previous value, which OnTransitionOut resets to
            // null.
            GetUserProfiles(new string[] { LoginManager.Instance.userId });
            Refresh();
        }
    }

    public override void OnTransitionOut(bool deactivate)
    {
        // Dropping the fetched arrays here means the next visit shows only data from its own
        // requests.
        m_LeaderboardData = null;
        m_LeaderboarPostionData = null;
        base.OnTransitionOut(deactivate);
    }
    
    private IEnumerator ProcessWebRequest(UnityWebRequest request, Action<string> OnSuccess, Action OnError)
    {
        UnityWebRequest www = request;
        AsyncOperation operation = www.Send();

        while (operation.isDone == false)
        {
            yield return null;
        }

        // Only a response without error and with status 200 reaches OnSuccess; any other status or
        // a transport error calls OnError, so each request completes through one callback.
        if (!www.isError)
        {
            if (www.responseCode == 200)
            {
                string responseText = www.downloadHandler.text;
                OnSuccess(responseText);
            }
            else
            {
                OnError();
            }
        }
        else
        {
            OnError();
        }
    }

    //Methods
	void Refresh()
	{
		// SetFilter and SetRange each rebuild the listing, so one refresh builds it twice.
		SetFilter(currentFilter);
		SetRange(currentRange);
		UpdateTopFive();

		m_seasonNameText.text = "SEASON 666";
	}

	void SetFilter(LeaderboardFilter filter)
	{
		// The old button is cleared before the new one is lit, so choosing the current filter
		// again still leaves it highlighted.
		m_filterButtons[(int)currentFilter].Highlight(false);
		m_filterButtons[(int)filter].Highlight(true);

		currentFilter = filter;

		m_leaderboardFilterText.text = string.Format("{0} {1}", k_rangeStrings[(int)currentRange], k_filterStrings[(int)currentFilter]);

        UpdateLeaderboardListing();
	}

	void SetRange(LeaderboardRange range)
	{
		currentRange = range;
		m_leaderboardRangeChoice.Choose((int)range);

		m_leaderboardFilterText.text = string.Format("{0} {1}", k_rangeStrings[(int)currentRange], k_filterStrings[(int)currentFilter]);
		m_leaderboardRangeText.text = k_rangeStrings[(int)currentRange];

        UpdateLeaderboardListing();
    }

    void UpdateLeaderboardListing()
    {
        // Rows in use are hidden and returned to the pool before a new set is taken.
        foreach (var item in currentListing)
        {
            item.gameObject.SetActive(false);
            itemPool.Push(item);
        }

        currentListing.Clear();

        if (m_LeaderboardData != null)
        {
            for (int i = 0; i < m_LeaderboardData.GetLength(0); ++i)
            {
                // Stack.Pop throws on an empty stack, so the data must hold no more than
                // k_maxListings entries.
                LeaderboardItem item = itemPool.Pop();
                item.gameObject.SetActive(true);
                Sprite flag = null;
                if (m_LeaderboardData[i].extra != null)
                {
                    flag = MultiplayerDatabase.instance.GetFlag((SocialManager.ENationality)(m_LeaderboardData[i].extra.flag));
                }

                // The rank is the array index plus one, the level is always 1 and the rank change
                // is random in -50 to 49; clicking a row opens its profile.
                item.Init(i + 1, UnityEngine.Random.Range(-50, 50), (int)m_LeaderboardData[i].score, m_LeaderboardData[i].name, m_LeaderboardData[i].federated_id, 1, flag, DisplayProfile);
                // Moving each row to last keeps sibling order equal to rank order.
                item.gameObject.transform.SetAsLastSibling();
                currentListing.Add(item);
            }
        }
    }

    void UpdateTopFive()
    {
        for (int i = 0; i < 5; ++i)
        {
            m_topFivePlayerNames[i].text = "PLAYER";
            m_topFivePlayerTrophies[i].text = UnityEngine.Random.Range(5, 10000).ToString();
        }
    }

    void ParseLeaderboard(string function)
    {
    }

    void DisplayLeaderboard()
    {
    }

	private string getBetween(string strSource, string strStart, string strEnd)
	{
		// Returns the text after the first strStart up to the next strEnd: "a[b]c" with "[" and
		// "]" gives "b"; it returns empty when either marker is absent.
		if ((strSource.Contains(strStart) && strSource.Contains(strEnd)))
		{
			int Start = strSource.IndexOf(strStart, 0) + strStart.Length;
			int End = strSource.IndexOf(strEnd, Start);
			return strSource.Substring(Start, End - Start);
		}
		return string.Empty;
	}

    //Event Handlers
    public void FilterPlayers()
	{
		SetFilter(LeaderboardFilter.Players);
	}

	public void FilterClans()
	{
		SetFilter(LeaderboardFilter.Clans);
	}

	public void CycleRange()
	{
		// Toggles between the two ranges: Local becomes Global and Global becomes Local.
		currentRange = (LeaderboardRange)(((int)currentRange + 1) % 2);
		SetRange(currentRange);
	}

	public void ViewLastSeason()
	{

	}

    public void DisplayProfile(string name, string id, Sprite flag)
    {
        // Uses the PlayerProfileController singleton rather than the profileController field.
        PlayerProfileContext playerProfileContext = new PlayerProfileContext() { UserId = id, Name = name, Flag = flag };
        PlayerProfileController.Instance.LoadProfile(playerProfileContext);
    }
}
