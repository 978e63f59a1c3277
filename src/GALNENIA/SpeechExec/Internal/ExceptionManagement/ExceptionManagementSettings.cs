using System.Collections;
using Zentevik.GALNENIA.SpeechExec.Internal.SELogging;

namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement
{
	/// <summary>
	/// Exception management settings
	/// </summary>
	public class ExceptionManagementSettings
	{
		#region Public Properties

		/// <summary>
		/// Gets or sets the global exception management mode
		/// </summary>
		public ExceptionManagementMode Mode
		{
			// The default mode is On.
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

		/// <summary>
		/// Gets the list of exception publishers
		/// </summary>
		public ArrayList Publishers
		{
			// Returns the live list, so callers can change it directly and bypass AddPublisher.
			// ArrayList accepts items of any type.
			get
			{
				return publishers;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Registers an exception publisher
		/// </summary>
		/// <param name="publisher">Settings for the exception publisher</param>
		public void AddPublisher(PublisherSettings publisher)
		{
			// Duplicates are not checked, and the list is not synchronized.
			publishers.Add(publisher);
		}

		#endregion

		#region Private Variables

		/// <summary>
		/// Exception management mode
		/// </summary>
		private ExceptionManagementMode mode = ExceptionManagementMode.On;

		/// <summary>
		/// List of exception publishers
		/// </summary>
		private ArrayList publishers = new ArrayList();

		#endregion
	}
}
