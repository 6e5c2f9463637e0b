namespace SydaTia.ServiceLogic
{
    /// <summary>
    /// Type argument of CallOutH323 (values of the SDK's H323_Device_Type).
    /// </summary>
    public enum CallDeviceTypeEnum
    {
        Unknown = 0,
        H323 = 1,
        SIP = 2
    }
}
