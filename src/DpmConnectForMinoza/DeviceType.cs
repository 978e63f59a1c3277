namespace Zentevik.DpmConnectForMinoza
{
    /// <summary>
    /// The kind of device a download comes from.
    /// </summary>
    public enum DeviceType
    {
        DPM,
        SpeechAir
    }
}
