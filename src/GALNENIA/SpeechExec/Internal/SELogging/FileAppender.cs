using System;
using System.IO;

namespace Zentevik.GALNENIA.SpeechExec.Internal.SELogging
{
    #region FileAppender

    /// <summary>
    /// Appends to a file
    /// </summary>
    internal class FileAppender
    {
        #region Public Instance Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FileAppender()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileAppender" /> class with
        /// the specified file name.
        /// </summary>
        /// <param name="filename">The name of the log file.</param>
        /// <param name="append">true to append to the file; false to overwrite.</param>
        public FileAppender(string filename, bool append)
        {
            File = filename;
            AppendToFile = append;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileAppender" /> class with
        /// the specified file name.
        /// </summary>
        /// <param name="filename">The name of the log file.</param>
        /// <remarks>The default for append is true</remarks>
        public FileAppender(string filename):this(filename, true)
        {
        }

        #endregion Public Instance Constructors

        #region Appending

        /// <summary>
        /// Writes the message to the log file.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <remarks>
        /// On the first call the file is opened. If that fails, a log file in the
        /// temporary folder is used instead. If no filename has been specified an
        /// exception is thrown.
        /// </remarks>
        internal void SubAppend(string message)
        {
            // Lazy create the file.
            if (!m_fileOpenTried)
            {
                // The flag is set before any attempt, so a failed open is tried only once and
                // later calls don't pay for retries. If both opens fail, every later message is
                // dropped without error.
                m_fileOpenTried = true; //if someting fails several times this avoids to make many retries and make it slower
                if (m_fileName!=null)
                {
                    try
                    {
                        OpenFile(m_fileName, m_appendToFile);
                        m_fileOpenedAndUsable = true;
                    }
                    catch (Exception )
                    {
                         // The fallback always uses the fixed name SpeechExec.log in the temp
                         // folder. It replaces m_fileName, so the header then shows the temp path.
                         String tempPath = Path.GetTempPath();
                        // Adds the separator only if it is missing, so the path never gets a
                        // doubled backslash.
                        if (tempPath.EndsWith("\\") == false) tempPath += "\\";
                        m_fileName = tempPath + "SpeechExec.log";
                        try
                        {
                            OpenFile(m_fileName, m_appendToFile);
                            m_fileOpenedAndUsable = true;
                        }
                        catch (Exception )
                        {
                        }
                    }
                }
                else throw new Exception("No logfile specified");
               

            }
            // Writes only if one of the two opens succeeded. Otherwise the message is discarded
            // silently.
            if (m_fileOpenedAndUsable)
            {
                // Flushing after each header and message pair puts every line on disk at once, so
                // output survives a crash.
                WriteHeader();
                m_qtw.Write(message + LINE_SEP);
                m_qtw.Flush();
            }


        }

        #endregion Appending

        #region Protected Instance Methods

        /// <summary>
        /// Closes any previously opened file.
        /// </summary>
        private void Reset()
        {
             // This clears both the writer and the name. OpenFile sets the name again only after
             // the new writer is created.
             CloseFile();
             m_fileName = null;
            if (m_qtw != null)
            {
                try
                {
                    m_qtw.Close();
                }
                catch (Exception )
                {
                }
            }
            m_qtw = null;
        }

        #endregion Protected Instance Methods

        #region Public Instance Properties

        /// <summary>
        /// Sets and gets the path to the file that logging will be written to.
        /// </summary>
        /// <remarks>
        /// The path must specify the name of a file, it must not specify the name of 
        /// a directory. A missing parent directory is created.
        /// </remarks>
        internal string File
        {
            get { return m_fileName; }
            set {
                // A null value throws here, so the "No logfile specified" branch is reached only
                // through the default constructor.
                m_fileName = value.Trim();
                    try
                    {
                        // Errors creating the folder are ignored. The open in SubAppend then fails
                        // and the temp-folder fallback is used.
                        String dirName = Path.GetDirectoryName(m_fileName);
                        //Parent is existent?
                        if ( !Directory.Exists(dirName))
                            Directory.CreateDirectory(dirName);
                    }
                    catch
                    {
                    }
             }
        }

        /// <summary>
        /// Sets a flag indicating whether to append to or overwrite the file specified by <see cref="File" />.
        /// </summary>
        /// <remarks>
        /// This is an optional property.
        /// The default is true i.e. the file will be appended to.
        /// </remarks>
        internal bool AppendToFile
        {
            get { return m_appendToFile; }
            set { m_appendToFile = value; }
        }

        #endregion Public Instance Properties

        #region Protected Static Fields

        /// <summary>
        /// write a line separator
        /// </summary>
        public const string LINE_SEP = "\r\n";

        #endregion Protected Static Fields

        #region Protected Instance Fields

        /// <summary>
        /// The name of the log file.
        /// </summary>
        protected string m_fileName;

        /// <summary>
        /// Open the file when specified in configuration and tried?
        /// </summary>
        private bool m_fileOpenTried = false;

        /// <summary>
        /// The file is correctly opened and usable?
        /// </summary>
        private bool m_fileOpenedAndUsable = false;

        /// <summary>
        /// Flag to indicate if we should append to the file
        /// or overwrite the file. The default is to append.
        /// </summary>
        protected bool m_appendToFile = true;

        /// <summary>
        /// Writes to the output file.
        /// </summary>
        protected QuietTextWriter m_qtw = null;

        #endregion Protected Instance Fields

        #region Public Methods
        /// <summary>
        /// Actually opens the file.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the a file of that name  is already opened it will be closed.
        /// </para>
        /// </remarks>
        /// <param name="fileName">The name of the file to open.</param>
        /// <param name="append">true to append to the file; false to overwrite.</param>
        private void OpenFile(string fileName, bool append) 
        {
            lock(this)
            {
                Reset();
                // The path comes from the parameter, so clearing m_fileName in Reset doesn't
                // change it. If this throws, m_fileName stays null.
                SetQWForFiles(new StreamWriter(fileName, append));
                // save these to enable reopening the file
                m_fileName = fileName;
                m_appendToFile = append;
            }
        }

        /// <summary>
        /// Closes the previously opened file.
        /// </summary>
        internal void CloseFile()
        {
             if (m_qtw != null)
             {
                try
                {
                    m_qtw.Close();
                }
                catch (Exception )
                {
                }
             }
        }
        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Does the actual writing of the header.
        /// </summary>
        private void WriteHeader()
        {
            // The backslashes make '-', ':' and ',' literal, so culture separators don't change
            // the header. C:\Logs\app.log gives a timestamp, then "C:\Logs\app - ".
            string myHeader = DateTime.Now.ToString("yyyy\\-MM\\-dd HH\\:mm\\:ss\\,fff ") +
                getFileNameWithoutExtension(m_fileName) + " - ";
            if ( (myHeader!=null) && (m_qtw!=null) )     
             m_qtw.Write(myHeader);
        }

        /// <summary>
        /// Cuts at the last dot in the whole path. C:\a.b\log gives C:\a.
        /// </summary>
        private string getFileNameWithoutExtension(string sFileName)
        {
            int nLastIndex = sFileName.LastIndexOf(".");
            if (nLastIndex == -1)
                return sFileName;
            return sFileName.Substring(0,nLastIndex); 
 

        }

        /// <summary>
        /// provides a default <see cref="QuietTextWriter"/> based upon the given writer.
        /// </summary>
        /// <param name="writer">the writer to write to</param>
        private void SetQWForFiles(TextWriter writer)
        {
             m_qtw = new QuietTextWriter(writer);
        }

        #endregion Protected Methods

    }

    #endregion FileAppender

}
