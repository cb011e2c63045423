/*
 * Connects the game to Photon and relays multiplayer messages between clients through remote calls
 * on a single PhotonView. Start makes this component the MultiplayerManager's engine unless one is
 * already registered, and OnEnable makes sure the PhotonView exists before any call is sent. Most
 * Send and Broadcast methods pack their arguments into an RPC named after a [PunRPC] method in
 * this class; on arrival, that method forwards the arguments unchanged to the matching
 * MultiplayerManager handler. Connection health is polled: ActiveDisconnectCheck disconnects when
 * the acknowledgement time stalls, and TryReconnect retries on a one-second timer.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon;

using eDamageSource = GBGamesPlugin.Behaviors.HitPayload.EDamageSource;
using EWeaponUsed = GBGamesPlugin.Behaviors.HitPayload.EWeaponUsed;

public class PhotonEngine : Photon.PunBehaviour, IMultiplayerEngine
{
    /// <summary>
    /// Seconds, measured with PhotonNetwork.time, that the acknowledgement time may stay unchanged
    /// before ActiveDisconnectCheck drops the connection.
    /// </summary>
    private const double DisconnectTime = 3.0;
 
    //Threshold data for disconnection scenario
    private int m_LastPhotonACKTime;
    /// <summary>
    /// m_LastPhotonACKTime holds the last LastSendAckTime read from the peer, and this field holds
    /// the PhotonNetwork.time at which that value last changed. A value of 0 here means no change
    /// has been seen yet, which keeps ActiveDisconnectCheck from disconnecting.
    /// </summary>
    private double m_LastPhotonACKTimeReceived;

    /// <summary>
    /// Countdown in seconds between TryReconnect attempts; it is public for other code but hidden
    /// from the Inspector.
    /// </summary>
    [HideInInspector]
    public float ReconnectAttemptTimer;

    //Unity Script Functions
    void Start()
    {
        // Only the first engine registers. A second PhotonEngine removes just this component and
        // leaves its GameObject in place.
        if (MultiplayerManager.Instance.Engine == null)
        {
            MultiplayerManager.Instance.Register(this);

            /* Photon needs a reference to MultiplayerPlayerInfo.
             * This would normally be handled by RegisterPlayerInfo.
             * RegisterPlayerInfo is being called before Photon is loaded
             * so we need to call Register type after the engine inits.
             */
            MPPlayerInfo.RegisterTypeWithPhotonEngine();
        }
        else
        {
            Destroy(this);
        }
    }

    /* Photon needs and active photon view.  We'll create this if it doesn't
     * already exist.  This must be called when the game object gets anabled.
     */
    public void OnEnable()
    {
        // The view is added only when missing. Disconnect destroys it, so the next enable
        // recreates it.
        if (photonView == null)
        {
            gameObject.AddComponent<PhotonView>();
            // Both clients run this code and assign the same fixed view ID, which lets an RPC sent
            // from this view reach the matching view on the other client.
            photonView.instantiationId = 1;
            photonView.viewID = 666;
        }

        // Clearing the acknowledgement tracking makes ActiveDisconnectCheck start fresh after each
        // enable instead of comparing against an old timestamp.
        m_LastPhotonACKTime = 0;
        m_LastPhotonACKTimeReceived = 0;
    }

    //IMultiplayerEngine Functions
    public void ConnectToNetwork()
    {
        // Peer settings are applied before connecting; DisconnectTimeout is in milliseconds. The
        // game version sent to Photon joins the manager's version and the scene build index, so
        // only clients with the same string are matched; for example, version 1.4 in scene 2 gives
        // "1.4.2".
        PhotonNetwork.networkingPeer.DisconnectTimeout = 5000;
        PhotonNetwork.networkingPeer.SentCountAllowance = 9;
        PhotonNetwork.ConnectUsingSettings(MultiplayerManager.Version + "." + SceneManagerHelper.ActiveSceneBuildIndex);
    }

    public void HideRoom()
    {
        // Outside a room this does nothing. Inside one, the room stops being listed and stops
        // accepting joins.
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.room.IsVisible = false;
            PhotonNetwork.room.IsOpen = false;
        }
    }

    public void SoftDisconnect()
    {
        // Unlike Disconnect, this neither leaves the lobby nor removes the PhotonView, so OnEnable
        // does not need to run again before the view is used.
        PhotonNetwork.Disconnect();
    }

    public void Disconnect()
    {
        PhotonNetwork.LeaveLobby();
        PhotonNetwork.Disconnect();

        // Once the view is destroyed, the Send and Broadcast methods have no view to call through
        // until OnEnable adds a new one.
        if (photonView != null)
        {
            Destroy(photonView);
        }
    }

    public bool IsConnected(bool matchmakingScreen)
    {
        // roomExists is true when there is no room during multiplayer play outside the matchmaking
        // screen, and that state counts as disconnected. For example, being connected mid-match
        // with no room returns false, while the same state on the matchmaking screen returns true.
        bool engineConnected = photonView != null && PhotonNetwork.connected;
        bool roomExists = PhotonNetwork.room == null && !matchmakingScreen && MultiplayerManager.MultiplayerPlay;
        return engineConnected && !roomExists;
    }

    public bool IsOtherPlayerConnected()
    {
        // Only the first non-local player in the list decides the result: true if that player is
        // not inactive. When the local player is alone, the result is false.
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (!PhotonNetwork.playerList[i].isLocal)
            {
                return !PhotonNetwork.playerList[i].isInactive;
            }
        }

        return false;
    }

    public bool IsMaster()
    {
        return PhotonNetwork.isMasterClient;
    }

    public int PlayerCount()
    {
        return PhotonNetwork.playerList.Length;
    }

    public int AssignTeam()
    {
        // The master client gets Left and any other client gets Right, so with one master the two
        // clients land on opposite teams.
        return PhotonNetwork.isMasterClient == true ? (int)ANWIGame.Team.Left : (int)ANWIGame.Team.Right;
    }

    public void ActiveDisconnectCheck()
    {
        // Runs only while connected with exactly two players. Each new LastSendAckTime value
        // restarts the clock; if the value stays the same for DisconnectTime seconds, the client
        // disconnects. For example, with a change seen at time 120.0 and none since, the first
        // call at or after 123.0 disconnects. This relies on being called repeatedly.
        if (PhotonNetwork.connected == true && PlayerCount() == 2)
        {
            if (m_LastPhotonACKTime != PhotonNetwork.networkingPeer.LastSendAckTime)
            {
                m_LastPhotonACKTime = PhotonNetwork.networkingPeer.LastSendAckTime;
                m_LastPhotonACKTimeReceived = PhotonNetwork.time;
            }
            else if (m_LastPhotonACKTimeReceived != 0 && PhotonNetwork.time - m_LastPhotonACKTimeReceived >= DisconnectTime)
            {
                PhotonNetwork.Disconnect();
            }
        }
    }

    public void TryReconnect()
    {
        // Counts down with Time.deltaTime, so it is meant to be called once per frame. A first
        // call with the timer at 0 tries immediately, then later tries are about one second apart;
        // the timer resets whether or not a rejoin is attempted.
        if (ReconnectAttemptTimer > 0)
        {
            ReconnectAttemptTimer -= Time.deltaTime;
        }
        else
        {
            ReconnectAttemptTimer = 1;
            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ReconnectAndRejoin();
            }
        }
    }

    //EngineConnector Message Functions (RPC calls)
    public void BroadcastPlayerReadyRPC(int Team)
    {
        // Photon finds the RPC by method name on the receiving side, so renaming PlayerReadyRPC
        // breaks this call. PhotonTargets.All also runs it on this client, so the sender's manager
        // handles its own message too.
        photonView.RPC("PlayerReadyRPC", PhotonTargets.All, new object[] { Team });
    }

    [PunRPC]
    public void PlayerReadyRPC(int TeamIndex)
    {
        MultiplayerManager.Instance.OnReceivePlayerReady(TeamIndex);
    }

    public void BroadcastShotsMadeRPC(int shooterTeam, int bullets)
    {
        photonView.RPC("ShotsMadeRPC", PhotonTargets.All, new object[] { shooterTeam, bullets });
    }

    [PunRPC]
    public void ShotsMadeRPC(int shooterTeam, int bullets)
    {
        MultiplayerManager.Instance.OnShotsMade(shooterTeam, bullets);
    }

	public void BroadcastShotNPCRPC(int shooterTeam, string name, Vector3 source, Vector3 hitPoint, float damage, bool kill, bool headshot)
	{
        photonView.RPC("ShotNPCRPC", PhotonTargets.All, new object[] { shooterTeam, name, source, hitPoint, damage, kill, headshot});
    }

    [PunRPC]
    public void ShotNPCRPC(int shooterTeam, string name, Vector3 source, Vector3 hitPoint, float damage, bool kill, bool headshot)
    {
        MultiplayerManager.Instance.OnReceiveShotNPC(shooterTeam, name, source, hitPoint, damage, kill, headshot);
    }

	public void SendEnvironmentImpactRPC(float time, int team, string gameObjectName, Vector3 hitPoint, Vector3 hitNormal)
	{
		// PhotonTargets.Others leaves out this client, so this call does not notify the sender's
		// own manager.
		photonView.RPC("EnvironmentImpactRPC", PhotonTargets.Others, new object []{time, team, gameObjectName, hitPoint, hitNormal});
	}

	[PunRPC]
	public void EnvironmentImpactRPC(float time, int team, string gameObjectName, Vector3 hitPoint, Vector3 hitNormal)
	{
		MultiplayerManager.Instance.OnReceiveShotEnvironment(time, team, gameObjectName, hitPoint, hitNormal);
	}

    public void BroadcastRandomSeed(int seed)
    {
        photonView.RPC("RandomSeed", PhotonTargets.All, new object[] { seed });
    }

    [PunRPC]
    public void RandomSeed(int seed)
    {
        MultiplayerManager.Instance.OnRandomSeed(seed);
    }

    public void BroadcastIncreaseHitPointsRPC(int team, string name, float HPGained)
    {
        // Calls the local manager directly and sends nothing over the network, so only this client
        // applies the gain.
        MultiplayerManager.Instance.OnIncreaseHP(team, name, HPGained);
    }

    public void SendHideRPC(int team)
    {
        photonView.RPC("HideRPC", PhotonTargets.Others, new object[] { team });
    }

    [PunRPC]
    public void HideRPC(int team)
    {
        MultiplayerManager.Instance.OnHide(team);
    }

    public void SendAimGunAtRPC(int team, Vector3 forward)
    {
        photonView.RPC("AimGunRPC", PhotonTargets.Others, new object[] { team, forward });
    }

    [PunRPC]
    public void AimGunRPC(int team, Vector3 forward)
    {
        MultiplayerManager.Instance.OnAimGun(team, forward);
    }

    public void BroadcastPlayerGlintRPC(int team, float glintSizeMultiplier)
    {
        photonView.RPC("PlayerGlintRPC", PhotonTargets.All, new object[] { team, glintSizeMultiplier });
    }

    [PunRPC]
    public void PlayerGlintRPC(int team, float glintSizeMultiplier)
    {
        MultiplayerManager.Instance.OnPlayerGlint(team, glintSizeMultiplier);
    }

    public void SendChangeVantagePointRPC(int team, int vantagePoint)
    {
        photonView.RPC("ChangeVantagePointRPC", PhotonTargets.Others, new object[] { team, vantagePoint });
    }

    [PunRPC]
    public void ChangeVantagePointRPC(int team, int vantagePoint)
    {
        MultiplayerManager.Instance.OnChangeVantagePoint(team, vantagePoint);
    }

    public void BroadcastNPCShotPlayerRPC(float time, string npc, int playerIndex, Vector3 source, Vector3 hitImpact, float damage, bool displayShotMessage)
    {
        photonView.RPC("NPCShotPlayerRPC", PhotonTargets.All, new object[] { time, npc, playerIndex, source, hitImpact, damage, displayShotMessage});
    }

    [PunRPC]
    public void NPCShotPlayerRPC(float time, string npc, int playerIndex, Vector3 source, Vector3 hitImpact, float damage, bool displayShotMessage)
    {
        MultiplayerManager.Instance.OnNPCShotPlayer(time, npc, playerIndex, source, hitImpact, damage, displayShotMessage);
    }

    public void BroadcastPlayerShotPlayerRPC(float time, int playerIndex, Vector3 source, Vector3 hitImpact, float damage)
    {
        photonView.RPC("PlayerShotPlayerRPC", PhotonTargets.All, new object[] { time, playerIndex, source, hitImpact, damage });
    }

    [PunRPC]
    public void PlayerShotPlayerRPC(float time, int playerIndex, Vector3 source, Vector3 hitImpact, float damage)
    {
        MultiplayerManager.Instance.OnPlayerShotPlayer(time, playerIndex, source, hitImpact, damage);
    }

    public void BroadcastRespawnRPC(int team)
    {
        photonView.RPC("RespawnRPC", PhotonTargets.All, new object[] { team });
    }

    [PunRPC]
    public void RespawnRPC(int team)
    {
        MultiplayerManager.Instance.OnRespawn(team);
    }

    public void BroadcastSpawnGruntRPC(int team, int cardIndex, float healthMod, int cardLevel, string name, string waypoint, string movementType, float spawnTime, int randomSeed, bool useRelatedCard = false)
    {
        // All ten values, including useRelatedCard, go in the object array, and SpawnGruntRPC must
        // keep the same parameter order and types to receive them.
        photonView.RPC("SpawnGruntRPC", PhotonTargets.All, new object[] { team, cardIndex, healthMod, cardLevel, name, waypoint, movementType, spawnTime, randomSeed, useRelatedCard });
    }

    [PunRPC]
    public void SpawnGruntRPC(int team, int cardIndex, float healthMod, int cardLevel, string name, string waypoint, string movementType, float spawnTime, int randomSeed, bool useRelatedCard = false)
    {
        MultiplayerManager.Instance.OnSpawnGrunt(team, cardIndex, healthMod, cardLevel, name, waypoint, movementType, spawnTime, randomSeed, useRelatedCard);
    }

    public void SendSpawnOutpostRPC(string name, int team, int lane, float damageMultiplier)
    {
        photonView.RPC("SpawnOutpostRPC", PhotonTargets.Others, new object[] { name, team, lane, damageMultiplier });
    }

    [PunRPC]
    public void SpawnOutpostRPC(string name, int team, int lane, float damageMultiplier)
    {
        MultiplayerManager.Instance.OnSpawnOutpost(name, team, lane, damageMultiplier);
    }

    public void BroadcastSyncTimeRPC(int team, float time)
    {
        photonView.RPC("SyncTimeRPC", PhotonTargets.All, new object[] { team, time });
    }

    [PunRPC]
    public void SyncTimeRPC(int team, float time)
    {
        MultiplayerManager.Instance.OnSyncTime(team, time);
    }

    public void SendCharacterUpdateRPC(int team, string name, float localHP, string target, string[] destinationWPs, string attacker)
    {
        // Sent only to other clients, so this client does not re-apply its own character update.
        // The string array is a type Photon sends without registration.
        photonView.RPC("CharacterUpdateRPC", PhotonTargets.Others, new object[] { team, name, localHP, target, destinationWPs, attacker });
    }

    [PunRPC]
    public void CharacterUpdateRPC(int team, string name, float localHP, string target, string[] destinationWPs, string attacker)
    {
        MultiplayerManager.Instance.OnCharacterUpdate(team, name, localHP, target, destinationWPs, attacker);
    }

	public void BroadcastShotBaseRPC(int shooterTeam, string baseName, Vector3 source, float damage, bool kill)
	{
        photonView.RPC("ShotBaseRPC", PhotonTargets.All, new object[] { shooterTeam, baseName, source, damage, kill });
    }

    [PunRPC]
    public void ShotBaseRPC(int shooterTeam, string baseName, Vector3 source, float damage, bool kill)
    {
        MultiplayerManager.Instance.OnReceiveShotBase(shooterTeam, baseName, source, damage, kill);
    }

    public void SendPlayerInfoRPC(MPPlayerInfo info)
    {
        // MPPlayerInfo can be sent only because Start registered its type with Photon.
        photonView.RPC("PlayerInfoRPC", PhotonTargets.Others, new object[] { info });
    }

    [PunRPC]
    public void PlayerInfoRPC(MPPlayerInfo info)
    {
        MultiplayerManager.Instance.OnReceivePlayerInfo(info);
    }

    public void SendNotifyCloseMissRPC(int vantage)
    {
        photonView.RPC("NotifyCloseMissRPC", PhotonTargets.Others, new object[] { vantage });
    }

    [PunRPC]
    public void NotifyCloseMissRPC(int vantage)
    {
        MultiplayerManager.Instance.OnNotifyCloseMiss(vantage);
    }

    public void BroadcastNotifyMultiKillRPC(int team, int score)
    {
        photonView.RPC("NotifyMultiKillRPC", PhotonTargets.All, new object[] { team, score });
    }

    [PunRPC]
    public void NotifyMultiKillRPC(int team, int score)
    {
        MultiplayerManager.Instance.OnNotifyMultiKill(team, score);
    }

    public void BroadcastInGameEmote(int team, int emoteIndexID)
    {
        photonView.RPC("NotifyInGameEmoteRPC", PhotonTargets.All, new object[] { team, emoteIndexID });
    }

    [PunRPC]
    public void NotifyInGameEmoteRPC(int team, int emoteIndexID)
    {
        MultiplayerManager.Instance.OnNotifyInGameEmote(team, emoteIndexID);
    }

	public void BroadcastTriggerSpecialRPC(int team, int cardIndex, int cardLevel, Vector3 target, float option)
	{
		photonView.RPC("TriggerSpecialRPC", PhotonTargets.All, new object[] { team, cardIndex, cardLevel, target, option });
	}

	[PunRPC]
	public void TriggerSpecialRPC(int team, int cardIndex, int cardLevel, Vector3 target, float option)
	{
		MultiplayerManager.Instance.OnTriggerSpecialCard(team, cardIndex, cardLevel, target, option);
	}

    public void SendShareLoadProgress(string name, float percent)
    {
        photonView.RPC("ShareLoadProgressRPC", PhotonTargets.Others, new object[] { name, percent });
    }

    [PunRPC]
    public void ShareLoadProgressRPC(string name, float percent)
    {
        MultiplayerManager.Instance.OnShareLoadProgress(name, percent);
    }


    //Sync Message Functions
    public void SendGameSyncRequest(int team, float desyncTime)
    {
        photonView.RPC("GameSyncRequestRPC", PhotonTargets.Others, new object[] { team, desyncTime});
    }

    [PunRPC]
    public void GameSyncRequestRPC(int team, float desyncTime)
    {
        MultiplayerManager.Instance.OnGameSyncRequest(team, desyncTime);
    }

    public void SendSyncInteractiveObject(byte[] data)
    {
        // Photon sends byte arrays as they are, so object state that has already been serialized
        // needs no type registration.
        photonView.RPC("SyncInteractiveObjectRPC", PhotonTargets.Others, new object[] { data});
    }

    [PunRPC]
    public void SyncInteractiveObjectRPC(byte[] data)
    {
        MultiplayerManager.Instance.OnSyncInteractiveObject(data);
    }

    public void SendSyncGameState(byte[] data)
    {
        photonView.RPC("SyncGameStateRPC", PhotonTargets.Others, new object[] { data});
    }

    [PunRPC]
    public void SyncGameStateRPC(byte[] data)
    {
        MultiplayerManager.Instance.OnSyncGameState(data);
    }

    public void BroadcastSpawnProjectile(string name, string target, Vector3 positionDefault)
    {
        photonView.RPC("SpawnProjectileRPC", PhotonTargets.All, new object[] { name, target, positionDefault});
    }

    [PunRPC]
    public void SpawnProjectileRPC(string name, string target, Vector3 positionDefault)
    {
        MultiplayerManager.Instance.OnSpawnProjectile(name, target, positionDefault);
    }

    public void SendExplosion(int team, string explodableName, string[] victims, float[] damage)
    {
        photonView.RPC("ExplosionRPC", PhotonTargets.Others, new object[] { team, explodableName, victims, damage });
    }

    [PunRPC]
    public void ExplosionRPC(int team, string explodableName, string[] victims, float[] damage)
    {
        MultiplayerManager.Instance.OnExplosion(team, explodableName, victims, damage);
    }

    //data transfer over network
    public void SendData(int dataSize, int chunkSize, int chunkID, byte[] data)
    {
        // Sends one chunk of a larger payload together with the total size, the chunk size and the
        // chunk index. The splitting is done by the caller, and OnSendData receives these values
        // unchanged.
        photonView.RPC("SendDataRPC", PhotonTargets.Others, new object[] { dataSize, chunkSize, chunkID, data});
    }

    [PunRPC]
    public void SendDataRPC(int dataSize, int chunkSize, int chunkID, byte[] data)
    {
        MultiplayerManager.Instance.OnSendData(dataSize, chunkSize, chunkID, data);
    }
}
