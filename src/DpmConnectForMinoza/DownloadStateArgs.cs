/*
 * Event arguments for the download state event. The handler tells the states apart by their
 * runtime type, so each state is its own subclass carrying only the data that state needs.
 */
namespace Zentevik.DpmConnectForMinoza
{
    /// <summary>
    /// The protected constructor means only subclasses can be created, so every argument names a
    /// concrete state.
    /// </summary>
    abstract class DownloadStateArgs : System.EventArgs
    {
        protected DownloadStateArgs()
        {

        }
    }

    class DownloadStartedArgs : DownloadStateArgs
    {
        public DownloadStartedArgs(int dictationCount)
        {
            this.DictationCount = dictationCount;
        }

        /// <summary>
        /// The handler uses this as the progress window's maximum, one step per dictation.
        /// </summary>
        public int DictationCount { get; private set; }
    }

    class DownloadFinishedArgs : DownloadStateArgs
    {
        public DownloadFinishedArgs()
        {
        }
    }

    class DownloadFileFailedArgs : DownloadStateArgs
    {
        public DownloadFileFailedArgs()
        {
        }
    }

    class DownloadProgressArgs : DownloadStateArgs
    {
        public DownloadProgressArgs(string dictationFileName)
        {
            DictationFileName = dictationFileName;
        }

        public string DictationFileName { get; private set; }
    }
}
