using System;
using System.Text.RegularExpressions;

namespace Ralronix.CLR.FileTransfer
{
    /// <summary>
    /// One entry of an FTP directory listing. Directory names end with '/' in FullName.
    /// </summary>
    public class FtpFileInfo : IFtpFileInfo
    {
        #region Constructors

        public FtpFileInfo(string path, string name, bool isDirectory, int size)
        {
            _path = path;
            _name = name;
            _isDirectory = isDirectory;
            _size = size;
        }

        #endregion

        #region Fields

        /// <summary>
        /// A Unix style LIST line: type and permissions, links, owner, group, size, date (3 fields), name.
        /// </summary>
        private static readonly Regex _listLine = new Regex(@"^([d-])\S+\s+\d+\s+\S+\s+\S+\s+(\d+)\s+\S+\s+\S+\s+\S+\s(.+)$");

        private string _path;
        private string _name;
        private bool _isDirectory;
        private int _size;

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The directory holding the entry, ending with '/'.
        /// </summary>
        public string Path
        {
            get { return _path; }
        }

        public string FullName
        {
            get { return _path + _name + (_isDirectory ? "/" : ""); }
        }

        public bool IsDirectory
        {
            get { return _isDirectory; }
        }

        public int Size
        {
            get { return _size; }
        }

        #endregion

        #region Parsing

        /// <summary>
        /// Reads one line of a LIST reply for the directory path (ending with '/'). Returns null for
        /// lines that are not files or directories (totals, links, "." and "..").
        /// </summary>
        internal static FtpFileInfo Parse(string path, string line)
        {
            Match m = _listLine.Match(line);
            if (!m.Success || (m.Groups[3].Value == ".") || (m.Groups[3].Value == "..")) return null;
            return new FtpFileInfo(path, m.Groups[3].Value, m.Groups[1].Value == "d", (int)long.Parse(m.Groups[2].Value));
        }

        #endregion
    }
}
