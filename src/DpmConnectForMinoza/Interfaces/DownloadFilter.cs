namespace Zentevik.DpmConnectForMinoza.Interfaces
{
    /// <summary>
    /// Which dictations are downloaded; the values are the recorder's own DownloadFilter setting.
    /// </summary>
    public enum DownloadFilter
    {
        AllFiles = 0,
        EolFiles = 1,
        SelectByKeyword = 2
    }
}
