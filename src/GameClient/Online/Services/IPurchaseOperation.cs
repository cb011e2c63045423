using System.Collections.Generic;

namespace GameClient.Online.Services
{
    /// <summary>
    /// One in-app purchase on its way from authorization through payment and receipt validation
    /// to finish.
    /// </summary>
    public interface IPurchaseOperation
    {
        EStoreKind storeKind { get; }
        string productId { get; }
        EOperationState operationState { get; }
        string errorMessage { get; }
        IEnumerable<KeyValuePair<string, int>> gains { get; }

        void OnReceiptValidationComplete(bool isValid, IDictionary<string, int> gains);
        void Finish();
    }
}
