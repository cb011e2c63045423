using GameClient.Online.DataModel;

namespace GameClient.Online.Services
{
    /// <summary>
    /// Lookups in the game environment table fetched at Init.
    /// </summary>
    public interface IGameEnvironmentService
    {
        bool HaveGameEnvironment();
        string GetGameEnvironmentValue(EGameEnvironmentAttribute attribute);
        string GetGameEnvironmentValue(string key);
        ServerStatus GetServerStatus(out string statusMessage);
    }
}
