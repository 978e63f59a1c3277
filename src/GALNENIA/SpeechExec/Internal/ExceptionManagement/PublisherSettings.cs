namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement
{
	/// <summary>
	/// Settings for one exception publisher, registered through ExceptionManagementSettings.AddPublisher.
	/// </summary>
	public class PublisherSettings
	{
	}
}
