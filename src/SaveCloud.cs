/*
 * Stores game data in the remote key-value service: reads come from RemoteApi's cached game
 * values, and each write is wrapped in a StoreValueOp and sent as its own StoreKeyValue request.
 * No method here updates that cache, and the success and failure callbacks take no action.
 */
using GameClient.PersistentData;
using SniperRemote.Client;
using SniperRemote.Dtos.KeyValueStore;

class SaveCloud : IKeyValueStore, IPersistentData
{
    class StoreValueOp
    {
        StoreValueRequest m_request;

        public StoreValueOp(string key, string value)
        {
            m_request = new StoreValueRequest{
                key = key,
                value = value
            };
        }

        public void SendRequest()
        {
            RemoteApi.StoreKeyValue(m_request, OnSuccess, OnFail);
        }

        static void OnSuccess(StoreValueResponse response)
        {
        }

        void OnFail(FailResponse response)
        {
            if(response.code < 400)
            {
            }
        }
    }
    
    public string GetValue(string key)
    {
        return RemoteApi.cache.GetGameValue(key);
    }
    
    public void SetValue(string key, string value)
    {
        var op = new StoreValueOp(key, value);
        op.SendRequest();
    }
    
    /// <summary>
    /// Always reports a profile; SaveData.ProfileExists then decides by the stored version string.
    /// </summary>
    public bool ProfileExists()
    {
        return true;
    }
    
    public void EraseData()
    {
        var request = new RemoveMultipleKeysByPrefixRequest{
            prefix = string.Empty,
        };
        RemoteApi.RemoveMultipleKeys(request, OnEraseDataSuccess, OnEraseDataFail);
    }
    
    static void OnEraseDataSuccess(RemoveMultipleKeysResponse response) { }
    static void OnEraseDataFail(FailResponse response) { }
}
