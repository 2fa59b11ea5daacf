/*
 * Builds or extends an HTML log file, adding one new entry on each call to UpdateLogFile. When no
 * log exists, it writes a header, an optional table-of-contents entry, the entry and a trailer in
 * that order. When one exists, it copies the log to a temp file, truncates the original and
 * rewrites it line by line from the copy, handing each marker line to the TOC or entry writer.
 * Subclasses must supply WriteEntry and may override the other writers. Every writer returns false
 * on failure, and that false skips all later writes.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Ralronix.CLR.UI.ClrCtrls
{
    internal abstract class HtmlLogFile
    {
        private string m_strLogfileName = "";
        private string m_strLogfileTitle = "";
        private string m_strNodeName = "";
        private bool m_bIncludeTOC = true;

        /// <summary>
        /// A line matches a marker only if the whole line equals it exactly, so leading or trailing
        /// whitespace stops the match.
        /// </summary>
        protected const string TOC_MARKER		= "<!-INSERT NEW TOC ENTRY HERE-->";
        protected const string ENTRY_MARKER		= "<!-INSERT NEW LOG ENTRY HERE-->";

        public string LogfileName
        {
            get{ return m_strLogfileName; }
            set{ m_strLogfileName = value; }
        }

        public string LogfileTitle
        {
            get{ return m_strLogfileTitle;}
            set{ m_strLogfileTitle = value;}
        }

        public bool IncludeTOC
        {
            get{ return m_bIncludeTOC; }
            set{ m_bIncludeTOC = value; }
        }

        public string NodeName
        {
            get{ return m_strNodeName; }
            set{ m_strNodeName = value; }
        }

        /// <summary>
        /// Returns false when a writer fails, after the copied log has been restored. Exceptions
        /// are shown in a message box, and the value returned is whatever bUpdate held at that
        /// point.
        /// </summary>
        public virtual bool UpdateLogFile()
        {
            bool bUpdate = true;

            DateTime dtNow = System.DateTime.Now;

            StreamReader srIn			= null;
            bool bLoadedFile			= false;
            string strSourceName		= "";

            try
            {

                /*
                * First, determine if we're creating a new log file from scratch (no existing
                * file) or using an existing one.  We do the latter by copying the
                * current version to a temp file and reading from that.
                */
                bool bExistingFile			= false;

                if( File.Exists( m_strLogfileName ) == true )
                {
                    bExistingFile		= true;
                    // GetTempFileName already creates an empty file at that path, so the copy must
                    // be allowed to overwrite it.
                    strSourceName	= Path.GetTempFileName();

                    File.Copy( m_strLogfileName, strSourceName, true );

                    bLoadedFile		= true;
                }

                /*
                * Next, create the new log file
                */
                bool bCloseLog			= false;
                bool bCloseSource		= false;

                // Opening with append set to false truncates the log, so from here the old content
                // exists only in the temp copy.
                StreamWriter sw			= new StreamWriter( this.LogfileName, false );
                bCloseLog				= true;

                if( sw != null )
                {
                    if( bLoadedFile == true )
                    {
                        srIn			= new StreamReader( strSourceName );
                        bCloseSource	= true;
                    }
                }


                /*
                * Create the log file header, but only if we're not using an existing file
                */
                if( sw != null && bExistingFile == false )
                {
                    bUpdate				= WriteHeader( sw, dtNow );
                }

                /*
                * Next, update the table of contents and log entries (if applicable)
                */
                if( bUpdate == true )
                {
                    string strLine;

                    // A new file gets its first TOC entry with bFirstEntry true. Existing files
                    // pass false at the marker instead.
                    if( bExistingFile == false )
                    {
                        /*
                        * Update the table of contents, if so specified
                        */
                        if( m_bIncludeTOC == true )
                        {
                            bUpdate		= WriteTOCEntry( sw, dtNow, true );
                        }

                        /*
                        * Next, add the new log entry
                        */
                        if( bUpdate == true )
                        {
                            bUpdate		= WriteEntry( sw, dtNow );
                        }
                    }
                    else
                    {
                        // After a failure the loop keeps reading to the end but writes nothing
                        // more. A marker line is passed only to its writer, so a writer that does
                        // not write the marker back leaves no marker for the next update.
                        while( ( strLine = srIn.ReadLine() ) != null )
                        {
                            if( bUpdate == true )
                            {
                                /*
                                * Update the table of contents, if so specified
                                */
                                if( strLine == TOC_MARKER && m_bIncludeTOC == true )
                                {
                                    bUpdate		= WriteTOCEntry( sw, dtNow, false );
                                }
                                else if( strLine == ENTRY_MARKER )
                                {
                                    bUpdate		= WriteEntry( sw, dtNow );
                                }
                                else
                                {
                                    // ReadLine strips line endings, so each copied line gets a
                                    // bare newline back. Lines that ended in CRLF are therefore
                                    // rewritten with LF only.
                                    strLine		+= "\n";
                                    bUpdate		= WriteLogLine( sw, strLine );
                                }
                            }
                        }
                    }
                }

                /*
                * Now finish it all off
                */
                if( bUpdate == true && bExistingFile == false )
                {
                    bUpdate		= WriteTrailer( sw );
                }

                if( bCloseLog == true )
                {
                    sw.Close();
                }

                if( bLoadedFile == true )
                {
                    if( bCloseSource == true )
                    {
                        srIn.Close();
                    }

                    // A failed rebuild puts the copied log back in place.
                    if( bUpdate == false )
                    {
                        // This runs after the writer is closed, so the copy can overwrite the
                        // partly written log.
                        File.Copy( strSourceName, m_strLogfileName, true );
                    }

                    File.Delete( strSourceName );
                }
            }
            catch( Exception exc )
            {
                MessageBox.Show( exc.Message );
            }

            return bUpdate;
        }

        /// <summary>
        /// The title is written as given, with no tags or newline added, so LogfileTitle must carry
        /// its own markup. The date argument is not used here.
        /// </summary>
        protected virtual bool WriteHeader( StreamWriter sw, DateTime dt )
        {
            bool bWrite = true;

            if( bWrite == true )
                bWrite = WriteLogLine( sw, "<html>\n" );

            if( bWrite == true )
                bWrite = WriteLogLine( sw, "<head>\n" );

            if( bWrite == true )
                bWrite = WriteLogLine( sw, "<meta http-equiv=\"Content-Language\" content=\"en-us\">\n" );

            if( bWrite == true )
                bWrite = WriteLogLine( sw, "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">\n" );

            if( bWrite == true )
                bWrite = WriteLogLine( sw, this.m_strLogfileTitle );

            if( bWrite == true ) 
                bWrite = WriteLogLine( sw, "</head>\n\n" );

            if( bWrite == true )
                bWrite = WriteLogLine( sw, "<body>\n\n" );

            return bWrite;
        }

        /// <summary>
        /// The base version writes nothing and reports success, so no TOC appears unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual bool WriteTOCEntry( StreamWriter sw, DateTime dt, bool bFirstEntry )
        {
            return true;
        }


        protected abstract bool WriteEntry( StreamWriter sw, DateTime dt );

        protected virtual bool WriteTrailer( StreamWriter sw )
        {
            bool bWrite = true;

            if( bWrite == true )
                bWrite = WriteLogLine( sw, "</body>\n" );

            if( bWrite == true ) 
                bWrite = WriteLogLine( sw, "</html>\n" );

            return bWrite;
        }

        /// <summary>
        /// Any exception from Write is turned into false, which the callers use to stop further
        /// output.
        /// </summary>
        protected virtual bool WriteLogLine( StreamWriter sw, string lpszLine )
        {
            bool bWrite			= true;

            try
            {
                sw.Write( lpszLine );
            }
            catch( Exception )
            {
                bWrite			= false;
            }
            return bWrite;
        }
    }
}
