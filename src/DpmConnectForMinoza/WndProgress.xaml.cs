using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using Zentevik.DpmConnectForMinoza.Properties;
using Zentevik.GALNENIA.SpeechExec;

namespace Zentevik.DpmConnectForMinoza
{
    /// <summary>
    /// Shows the progress of a running download, one step per dictation, in the window of
    /// WndProgress.xaml and on its taskbar button. The window is held rather than derived from, so
    /// the classes that keep a WndProgress load where WPF is missing; creating one needs WPF.
    /// </summary>
    public class WndProgress
    {
        private readonly Window _window;
        private readonly TextBlock _txtDownloadInProgress;
        private readonly TextBlock _txtDownloading;
        private readonly ProgressBar _progressBar;

        public WndProgress()
        {
            Trace.LogEnter("WndProgress", "WndProgress");
            _window = (Window)Application.LoadComponent(new Uri("/DpmConnectForMinoza;component/WndProgress.xaml", UriKind.Relative));
            _txtDownloadInProgress = (TextBlock)_window.FindName("txtDownloadInProgress");
            _txtDownloading = (TextBlock)_window.FindName("txtDownloading");
            _progressBar = (ProgressBar)_window.FindName("progressBar");
            _window.Title = Resources.TextProductName;
            _txtDownloadInProgress.Text = Resources.TextDownloadInProgress;
            _txtDownloading.Text = Resources.TextDownloading;
        }

        public bool IsVisible
        {
            get { return _window.IsVisible; }
        }

        public void Show()
        {
            _window.Show();
        }

        public void Hide()
        {
            _window.Hide();
        }

        /// <summary>
        /// Starts a new download: the bar is emptied and its maximum is the number of dictations.
        /// </summary>
        public int MaxProgressValue
        {
            set
            {
                _progressBar.Maximum = value;
                _progressBar.Value = 0;
                _window.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                _window.TaskbarItemInfo.ProgressValue = 0;
            }
        }

        public DeviceType CurrentDeviceType
        {
            set
            {
                _txtDownloadInProgress.Text = Resources.TextDownloadInProgress + " (" + value + ")";
            }
        }

        public string CurrentDictationFileName
        {
            set
            {
                _txtDownloading.Text = Resources.TextDownloading + " " + value;
            }
        }

        /// <summary>
        /// Moves the bar one dictation on.
        /// </summary>
        public void Increment()
        {
            _progressBar.Value++;
            _window.TaskbarItemInfo.ProgressValue = _progressBar.Value / _progressBar.Maximum;
        }

        public void SetErrorTaskbarProgressState()
        {
            _window.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Error;
        }
    }
}
