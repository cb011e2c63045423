namespace GameClient.Online.Services
{
    /// <summary>
    /// The states of a purchase operation, in the order an operation passes through them; callers
    /// compare them with &lt;.
    /// </summary>
    public enum EOperationState
    {
        created,
        awaitingServerAuthorization,
        authorized,
        awaitingPaymentRequest,
        awaitingValidation,
        failedValidation,
        awaitingFinish,
        awaitingServerCancellation,
        finished
    }
}
