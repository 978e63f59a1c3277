using System;
using System.IO;

namespace Zentevik.GALNENIA.SpeechExec.Internal.SELogging
{
	/// <summary>
	/// This class is a wrapper for TextWriter which suppresses all error
	/// </summary>
    internal class QuietTextWriter
	{
		#region Public Instance Constructors

		/// <summary>
		/// Construct a new instance of this QuietTextWriter using the 
		/// specified <see cref="TextWriter"/>.
		/// </summary>
		/// <param name="writer">The TextWriter target</param>
		public QuietTextWriter(TextWriter writer)
		{
			m_writer = writer;
		}

		#endregion Public Instance Constructors

		#region Public Instance Methods

		/// <summary>
		/// Writes a string to the output.
		/// </summary>
		/// <param name="str">string to write</param>
        internal void Write(string str)
		{
			// Write and flush errors are swallowed, so logging never throws to the caller. That
			// output is lost.
			try
			{
				m_writer.Write(str);
			}
			catch(Exception )
			{
			}
		}

		/// <summary>
		/// Flushes any buffered output.
		/// </summary>
        internal void Flush()
		{
			try
			{
				m_writer.Flush();
			}
			catch(Exception )
			{
			}
		}

		/// <summary>
		/// Close the underlying <see cref="TextWriter"/>.
		/// </summary>
        internal void Close()
		{
            // Close is not guarded, so its exceptions reach the caller. FileAppender wraps each
            // call in try/catch.
            m_writer.Close();
		}

		#endregion Public Instance Methods

		#region Public Instance Fields

		/// <summary>
		/// The underlying TextWriter
		/// </summary>
		protected TextWriter m_writer;

		#endregion Public Instance Fields
	}
}
