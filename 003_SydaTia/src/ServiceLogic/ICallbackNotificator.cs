namespace SydaTia.ServiceLogic
{
    /// <summary>
    /// Receiver of the SDK callbacks distributed by CallbackRegister.
    /// </summary>
    public interface ICallbackNotificator
    {
        void ParseH323Callback(int parsingResult);

        void CalloutStatusNotifyCallback(int callOutStatus);

        void CalloutUserStatusChanged(int phoneStatus, int failedReason);
    }
}
