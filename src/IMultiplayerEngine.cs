/*
 * Contract for the multiplayer layer: connecting, disconnecting and reconnecting, connection and
 * master checks, player and team queries, and send and broadcast calls that carry match events
 * identified by team numbers, player indices, object names and world vectors. Only the Is queries,
 * PlayerCount and AssignTeam return values, so the sends report nothing back to the caller.
 */
using UnityEngine;

public interface IMultiplayerEngine
{
    void HideRoom();
    bool IsMaster();
    /// <summary>
    /// matchmakingScreen defaults to false, so callers may leave it out.
    /// </summary>
    bool IsConnected(bool matchmakingScreen = false);
    bool IsOtherPlayerConnected();
    void ConnectToNetwork();
    void Disconnect();
    void SoftDisconnect();
    int PlayerCount();
    int AssignTeam();
    void SendPlayerInfoRPC(MPPlayerInfo info);
    void BroadcastPlayerReadyRPC(int Team);
    void BroadcastShotsMadeRPC(int shooterTeam, int bullets);
    void BroadcastShotNPCRPC(int shooterTeam, string name, Vector3 source, Vector3 hitImpact, float damage, bool kill, bool headshot);
    void SendEnvironmentImpactRPC(float time, int team, string gameObjectName, Vector3 hitImpact, Vector3 hitNormal);
    void BroadcastRandomSeed(int seed);
    void SendHideRPC(int team);
    void SendAimGunAtRPC(int team, Vector3 forward);
    void BroadcastPlayerGlintRPC(int team, float glintSizeMultiplier);
    void SendChangeVantagePointRPC(int team, int vantagePoint);
    void BroadcastNPCShotPlayerRPC(float time, string npc, int playerIndex, Vector3 source, Vector3 hitImpact, float damage, bool displayShotMessage);
    void BroadcastPlayerShotPlayerRPC(float time, int playerIndex, Vector3 source, Vector3 hitImpact, float damage);
    void BroadcastRespawnRPC(int team);
    /// <summary>
    /// useRelatedCard is optional and defaults to false; the card is given by index and level.
    /// </summary>
    void BroadcastSpawnGruntRPC(int team, int cardIndex, float healthMod, int cardLevel, string name, string waypoint, string movementType, float spawnTime, int randomSeed, bool useRelatedCard = false);
    void SendSpawnOutpostRPC(string name, int team, int lane, float damageMultiplier);
    void BroadcastSyncTimeRPC(int team, float time);
    void SendCharacterUpdateRPC(int team, string name, float localHP, string target, string[] destinationWPs, string attacker);
    void BroadcastShotBaseRPC(int shooterTeam, string baseName, Vector3 source, float damage, bool kill);
    void SendNotifyCloseMissRPC(int vantage);
    void BroadcastNotifyMultiKillRPC(int team, int score);
    void BroadcastInGameEmote(int team, int emoteIndexID);
    void BroadcastTriggerSpecialRPC(int team, int cardIndex, int cardLevel, Vector3 target, float option);
    void BroadcastIncreaseHitPointsRPC(int team, string name, float HPGained);
    void SendShareLoadProgress(string name, float percent);
    void SendGameSyncRequest(int team, float desyncTime);
    /// <summary>
    /// Raw byte payloads, so the caller and the implementation decide how the data is serialized.
    /// </summary>
    void SendSyncInteractiveObject(byte[] data);
    void SendSyncGameState(byte[] data);
    void BroadcastSpawnProjectile(string name, string target, Vector3 positionDefault);
    /// <summary>
    /// victims and damage are separate arrays; the signature does not tie their lengths together.
    /// </summary>
    void SendExplosion(int team, string explodableName, string[] victims, float[] damage);
    /// <summary>
    /// Each call carries a total size, a chunk size and a chunk ID along with its bytes.
    /// </summary>
    void SendData(int dataSize, int chunkSize, int chunkID, byte[] data);
    void ActiveDisconnectCheck();
    void TryReconnect();
}
