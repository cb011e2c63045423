/*
 * Runs Photon matchmaking for a two-player match. OnEnable loads the tier's trophy thresholds,
 * wait time and a random bot time, then joins the tier's SQL lobby. There, JoinRoom asks for a
 * random room whose C0 trophy count lies within a window around the player's trophies; if none
 * matches, a room is created with the player's count and the controller waits in it. Update hands
 * off to MultiplayerManager once two players are present, and otherwise leaves the room when the
 * wait runs out. OnLeftRoom then widens the trophy window, or, once disconnected or past the bot
 * time, calls EstablishConnection with false.
 */
using System;
using UnityEngine;

public class ConnectAndJoinRandom : Photon.MonoBehaviour
{
	private float[] trophyThresholds;

	private float waitDuration;

	private float waitTimer;

	private int m_JoinAttempts;

	private bool waitingInRoom;

	public MatchmakingScreen matchMakingScreen;

	private float botTime;

	private float MatchmakingTimestamp;

	private TypedLobby m_Lobby;

	private bool AutoConnect = true;

	private int m_Tier
	{
		get
		{
			return SniperRemote.Client.RemoteApi.cache.tier;
		}
	}

	private int m_NumTrophies
	{
		get
		{
			return SniperRemote.Client.RemoteApi.cache.medals;
		}
	}

	private string m_LobbyName
	{
		get
		{
			return string.Format("sniperLobbyTier_{0}", m_Tier);
		}
	}

	public TypedLobby lobby
	{
		get
		{
			// Rebuilt whenever the tier changes the lobby name, so a tier change moves the player
			// to a new lobby.
			if (m_Lobby == null || m_Lobby.Name != m_LobbyName || m_Lobby.Type != LobbyType.SqlLobby)
			{
				m_Lobby = new TypedLobby(m_LobbyName, LobbyType.SqlLobby);
			}
			return m_Lobby;
		}
	}

	private string GetLobbyFilterString()
	{
		int trophyWindow = 1;
		if (m_JoinAttempts >= 0 && trophyThresholds.Length > 0)
		{
			// The window grows with each failed search: 500 trophies with a threshold of 50 gives
			// "C0 <= 550 AND C0 >= 450", clamped to 0 and maxMedals.
			trophyWindow = Mathf.RoundToInt(trophyThresholds[m_JoinAttempts]);
		}
		int minTrophies = Mathf.Max(m_NumTrophies - trophyWindow, 0);
		int maxTrophies = Mathf.Min(m_NumTrophies + trophyWindow, TierDatabase.Main.maxMedals);
		return string.Format("C0 <= {0} AND C0 >= {1}", maxTrophies, minTrophies);
	}

	public virtual void Start()
	{
		PhotonNetwork.autoJoinLobby = false;
	}

	private void OnEnable()
	{
		AutoConnect = true;
		MultiplayerManager.TrainingMode = false;
		m_JoinAttempts = 0;
		waitingInRoom = false;
		MatchmakingTimestamp = Time.realtimeSinceStartup;
		TierDatabase.TierData tierData = TierDatabase.Main.GetTierData(m_Tier);
		trophyThresholds = tierData.ServerData.TrophyThresholds;
		waitDuration = tierData.ServerData.ThresholdTime;
		botTime = UnityEngine.Random.Range(tierData.ServerData.MinimumBotTime, tierData.ServerData.MaximumBotTime);
		// Called directly to start the lobby join without waiting for Photon's callback.
		OnConnectedToMaster();
	}

	public virtual void Update()
	{
		if (AutoConnect)
		{
			if (MultiplayerManager.Instance.PlayersCount() >= 2)
			{
				waitingInRoom = false;
				AutoConnect = false;
				MultiplayerManager.Instance.RandomizeName = false;
				MultiplayerManager.Instance.EstablishConnection(true, matchMakingScreen.loadingInfo, this);
			}
			if (waitingInRoom)
			{
				if (Time.realtimeSinceStartup - MatchmakingTimestamp >= botTime)
				{
					// Once the bot time has passed since matchmaking began, the wait ends at once.
					waitTimer = 0f;
				}
				waitTimer -= Time.deltaTime;
				if (waitTimer <= 0f)
				{
					MultiplayerManager.Instance.HideRoom();
					PhotonNetwork.LeaveRoom();
					waitingInRoom = false;
				}
			}
		}
	}

	public virtual void OnConnectedToMaster()
	{
		if (AutoConnect)
		{
			PhotonNetwork.JoinLobby(lobby);
		}
	}

	public virtual void OnJoinedLobby()
	{
		RoomInfo[] roomList = PhotonNetwork.GetRoomList();
		JoinRoom();
	}

	private void JoinRoom()
	{
		PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.RandomMatching, PhotonNetwork.lobby, GetLobbyFilterString(), null);
	}

	public virtual void OnPhotonRandomJoinFailed()
	{
		PhotonNetwork.networkingPeer.SentCountAllowance = 9;
		// C0 is exposed to the lobby so other players' SQL filters can match against it; both TTLs
		// are 300 s, since Photon counts them in milliseconds.
		RoomOptions roomOptions = new RoomOptions
		{
			MaxPlayers = 2,
			CustomRoomProperties = new ExitGames.Client.Photon.Hashtable
			{
				{
					"C0",
					m_NumTrophies
				}
			},
			CustomRoomPropertiesForLobby = new string[1] { "C0" },
			PlayerTtl = 300000,
			EmptyRoomTtl = 300000
		};
		PhotonNetwork.CreateRoom(null, roomOptions, PhotonNetwork.lobby);
	}

	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
	}

	public virtual void OnCreatedRoom()
	{
		waitingInRoom = true;
		waitTimer = waitDuration;
	}

	public virtual void OnLeftRoom()
	{
		bool isConnected = MultiplayerManager.Instance.IsConnected(true);
		if (!isConnected && MultiplayerManager.MultiplayerPlay)
		{
			AutoConnect = false;
		}
		else if (!isConnected || Time.realtimeSinceStartup - MatchmakingTimestamp >= botTime)
		{
			if (AutoConnect)
			{
				AutoConnect = false;
			}
			MultiplayerManager.Instance.RandomizeName = true;
			MultiplayerManager.Instance.EstablishConnection(false, matchMakingScreen.loadingInfo, this);
		}
		else
		{
			// Moves to the next, wider trophy threshold, stopping at the last one.
			m_JoinAttempts = Mathf.Min(m_JoinAttempts + 1, trophyThresholds.Length - 1);
			if (matchMakingScreen != null)
			{
				matchMakingScreen.SetNumberOfSearches(m_JoinAttempts);
			}
		}
	}

	public virtual void OnJoinedRoom()
	{
		waitingInRoom = true;
	}

	public void DropMatch()
	{
		AutoConnect = true;
		waitTimer = 0f;
		Debug.LogError("Match was dropped.");
		if (PhotonNetwork.room != null)
		{
			MultiplayerManager.Instance.HideRoom();
			PhotonNetwork.LeaveRoom();
		}
		waitingInRoom = false;
	}
}
