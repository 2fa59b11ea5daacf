using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ralronix.CLR.CabinetLib
{
    /// <summary>
    /// Writes a cabinet file: one folder, uncompressed data blocks.
    /// Files are stored under the names given to AddFile; the cabinet is written by Close.
    /// </summary>
    public class CabOut
    {
        #region Constants

        internal const int MaxBlockSize = 32768;

        #endregion

        #region Fields

        private FileStream _cab;
        private FileStream _data;
        private string _dataFileName;
        private List<CabFileEntry> _files = new List<CabFileEntry>();

        #endregion

        #region Operations

        /// <summary>
        /// Creates the cabinet file. Its contents are written when Close is called.
        /// </summary>
        public void Open(string cabPath)
        {
            Close();
            _files.Clear();
            _cab = new FileStream(cabPath, FileMode.Create, FileAccess.Write);
            _dataFileName = Path.GetTempFileName();
            _data = new FileStream(_dataFileName, FileMode.Create, FileAccess.ReadWrite);
        }

        /// <summary>
        /// Copies localFile into the cabinet, stored as storeName. The local file may be deleted
        /// as soon as this returns.
        /// </summary>
        public void AddFile(string localFile, string storeName)
        {
            CabFileEntry entry = new CabFileEntry();
            entry.StoreName = storeName;
            entry.Offset = _data.Position;
            entry.Time = File.GetLastWriteTime(localFile);
            using (FileStream fs = File.OpenRead(localFile))
            {
                fs.CopyTo(_data);
            }
            entry.Size = _data.Position - entry.Offset;
            _files.Add(entry);
        }

        /// <summary>
        /// Writes the cabinet and releases its file. Does nothing if the cabinet is not open, so
        /// it may be called more than once.
        /// </summary>
        public void Close()
        {
            if (_cab == null) return;
            try
            {
                WriteCabinet();
            }
            finally
            {
                _cab.Close();
                _cab = null;
                _data.Close();
                _data = null;
                File.Delete(_dataFileName);
            }
        }

        #endregion

        #region Helper Routines

        private void WriteCabinet()
        {
            Encoding utf8 = new UTF8Encoding(false);
            int nBlocks = (int)((_data.Length + MaxBlockSize - 1) / MaxBlockSize);
            int nFolders = (_files.Count > 0) ? 1 : 0;

            // CFFILE entries: 16 bytes plus the zero-terminated name
            MemoryStream fileTable = new MemoryStream();
            BinaryWriter fw = new BinaryWriter(fileTable);
            foreach (CabFileEntry f in _files)
            {
                byte[] name = utf8.GetBytes(f.StoreName);
                bool ascii = (name.Length == f.StoreName.Length);
                fw.Write((uint)f.Size);
                fw.Write((uint)f.Offset);
                fw.Write((ushort)0);                                              // iFolder
                fw.Write((ushort)(((f.Time.Year - 1980) << 9) | (f.Time.Month << 5) | f.Time.Day));
                fw.Write((ushort)((f.Time.Hour << 11) | (f.Time.Minute << 5) | (f.Time.Second / 2)));
                fw.Write((ushort)(ascii ? 0x20 : 0xA0));                          // _A_ARCH, _A_NAME_IS_UTF
                fw.Write(name);
                fw.Write((byte)0);
            }
            fw.Flush();

            const int headerSize = 36;
            const int folderSize = 8;
            long dataStart = headerSize + nFolders * folderSize + fileTable.Length;
            long cabSize = dataStart + nBlocks * 8 + _data.Length;

            BinaryWriter w = new BinaryWriter(_cab);
            // CFHEADER
            w.Write(Encoding.ASCII.GetBytes("MSCF"));
            w.Write((uint)0);
            w.Write((uint)cabSize);
            w.Write((uint)0);
            w.Write((uint)(headerSize + nFolders * folderSize));                 // coffFiles
            w.Write((uint)0);
            w.Write((byte)3);                                                     // versionMinor
            w.Write((byte)1);                                                     // versionMajor
            w.Write((ushort)nFolders);
            w.Write((ushort)_files.Count);
            w.Write((ushort)0);                                                   // flags
            w.Write((ushort)0);                                                   // setID
            w.Write((ushort)0);                                                   // iCabinet
            // CFFOLDER
            if (nFolders > 0)
            {
                w.Write((uint)dataStart);
                w.Write((ushort)nBlocks);
                w.Write((ushort)0);                                               // no compression
            }
            fileTable.WriteTo(_cab);

            // CFDATA blocks
            _data.Position = 0;
            byte[] block = new byte[MaxBlockSize];
            int n;
            while ((n = _data.Read(block, 0, MaxBlockSize)) > 0)
            {
                w.Write(Checksum(block, n, (uint)(n | (n << 16))));
                w.Write((ushort)n);
                w.Write((ushort)n);
                w.Write(block, 0, n);
            }
            w.Flush();
        }

        /// <summary>
        /// The CFDATA checksum over the data, then over the two size fields (given as one value).
        /// </summary>
        internal static uint Checksum(byte[] data, int count, uint sizes)
        {
            uint csum = 0;
            int i = 0;
            for (; i + 4 <= count; i += 4)
            {
                csum ^= (uint)(data[i] | (data[i + 1] << 8) | (data[i + 2] << 16) | (data[i + 3] << 24));
            }
            uint ul = 0;
            for (; i < count; i++)
            {
                ul = (ul << 8) | data[i];
            }
            return csum ^ ul ^ sizes;
        }

        #endregion
    }

    /// <summary>
    /// One file stored in a cabinet: its name, its place in its folder's data, its size and time.
    /// </summary>
    internal class CabFileEntry
    {
        public string StoreName;
        public long Offset;
        public long Size;
        public int Folder;
        public DateTime Time;
    }
}
