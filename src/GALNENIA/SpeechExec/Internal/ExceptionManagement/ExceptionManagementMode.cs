namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement
{
	/// <summary>
	/// Global exception management mode
	/// </summary>
	public enum ExceptionManagementMode
	{
		Off,
		On
	}
}
