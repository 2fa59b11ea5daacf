using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ralronix.CLR.CabinetLib
{
    /// <summary>
    /// Reads a cabinet file with uncompressed data blocks (as CabOut writes them). Extract hands
    /// each stored file to the ExtractOpen and ExtractClose handlers.
    /// </summary>
    public class CabIn
    {
        #region Fields

        private FileStream _cab;
        private List<CabFileEntry> _files = new List<CabFileEntry>();
        private List<CabFolderEntry> _folders = new List<CabFolderEntry>();

        #endregion

        #region Events

        /// <summary>
        /// Raised before a file is extracted; the handler sets FileName to the destination.
        /// </summary>
        public event ExtractOpenHandler ExtractOpen;

        /// <summary>
        /// Raised after a file has been written; a handler stops the extraction by setting Exception.
        /// </summary>
        public event ExtractCloseHandler ExtractClose;

        /// <summary>
        /// Raised when the cabinet is damaged, before the extraction throws.
        /// </summary>
        public event ExtractErrorHandler ExtractError;

        #endregion

        #region Operations

        /// <summary>
        /// Opens the cabinet and reads its folder and file tables.
        /// </summary>
        public void Open(string cabPath)
        {
            Close();
            _files.Clear();
            _folders.Clear();
            _cab = new FileStream(cabPath, FileMode.Open, FileAccess.Read);
            try
            {
                BinaryReader r = new BinaryReader(_cab);
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "MSCF") throw new InvalidDataException("Not a cabinet file: " + cabPath);
                r.ReadBytes(12);
                uint coffFiles = r.ReadUInt32();
                r.ReadBytes(6);
                int nFolders = r.ReadUInt16();
                int nFiles = r.ReadUInt16();
                int flags = r.ReadUInt16();
                r.ReadBytes(4);
                if (flags != 0) throw new InvalidDataException("Cabinet sets and reserved areas are not supported: " + cabPath);
                for (int i = 0; i < nFolders; i++)
                {
                    CabFolderEntry folder = new CabFolderEntry();
                    folder.DataStart = r.ReadUInt32();
                    folder.Blocks = r.ReadUInt16();
                    if (r.ReadUInt16() != 0) throw new InvalidDataException("Compressed cabinets are not supported: " + cabPath);
                    _folders.Add(folder);
                }
                _cab.Position = coffFiles;
                for (int i = 0; i < nFiles; i++)
                {
                    CabFileEntry f = new CabFileEntry();
                    f.Size = r.ReadUInt32();
                    f.Offset = r.ReadUInt32();
                    f.Folder = r.ReadUInt16();
                    r.ReadBytes(6);
                    List<byte> name = new List<byte>();
                    byte b;
                    while ((b = r.ReadByte()) != 0) name.Add(b);
                    f.StoreName = Encoding.UTF8.GetString(name.ToArray());
                    if (f.Folder >= nFolders) throw new InvalidDataException("Bad folder index for '" + f.StoreName + "'");
                    _files.Add(f);
                }
            }
            catch (EndOfStreamException ex)
            {
                Close();
                throw new InvalidDataException("Cabinet file is truncated: " + cabPath, ex);
            }
            catch
            {
                Close();
                throw;
            }
        }

        public int GetNumFiles()
        {
            return _files.Count;
        }

        /// <summary>
        /// Extracts every file: raises ExtractOpen, writes the file to the FileName the handler
        /// set, then raises ExtractClose. Throws the Exception a close handler sets, or an
        /// InvalidDataException when a data block is damaged.
        /// </summary>
        public void Extract()
        {
            foreach (CabFolderEntry folder in _folders)
            {
                folder.Data = new MemoryStream();
                ReadFolder(folder);
            }
            foreach (CabFileEntry f in _files)
            {
                CabFolderEntry folder = _folders[f.Folder];
                if (f.Offset + f.Size > folder.Data.Length) Fail(new InvalidDataException("Cabinet data ends before file '" + f.StoreName + "'"));

                ExtractOpenHandlerEventArgs openArgs = new ExtractOpenHandlerEventArgs();
                openArgs.StoreName = f.StoreName;
                if (ExtractOpen != null) ExtractOpen(this, openArgs);

                using (FileStream fs = new FileStream(openArgs.FileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(folder.Data.GetBuffer(), (int)f.Offset, (int)f.Size);
                }

                ExtractCloseHandlerEventArgs closeArgs = new ExtractCloseHandlerEventArgs();
                closeArgs.StoreName = f.StoreName;
                closeArgs.FileName = openArgs.FileName;
                if (ExtractClose != null) ExtractClose(this, closeArgs);
                if (closeArgs.Exception != null) throw closeArgs.Exception;
            }
        }

        /// <summary>
        /// Releases the cabinet file. May be called more than once.
        /// </summary>
        public void Close()
        {
            if (_cab == null) return;
            _cab.Close();
            _cab = null;
        }

        #endregion

        #region Helper Routines

        /// <summary>
        /// Reads a folder's data blocks into folder.Data, checking each block's sizes and checksum.
        /// </summary>
        private void ReadFolder(CabFolderEntry folder)
        {
            BinaryReader r = new BinaryReader(_cab);
            _cab.Position = folder.DataStart;
            try
            {
                for (int i = 0; i < folder.Blocks; i++)
                {
                    uint csum = r.ReadUInt32();
                    int cbData = r.ReadUInt16();
                    int cbUncomp = r.ReadUInt16();
                    byte[] block = r.ReadBytes(cbData);
                    if (block.Length != cbData) throw new EndOfStreamException();
                    if ((cbData != cbUncomp) || (cbData > CabOut.MaxBlockSize)) Fail(new InvalidDataException("Cabinet data block " + i + " has bad sizes"));
                    if ((csum != 0) && (csum != CabOut.Checksum(block, cbData, (uint)(cbData | (cbUncomp << 16))))) Fail(new InvalidDataException("Cabinet data block " + i + " has a bad checksum"));
                    folder.Data.Write(block, 0, cbData);
                }
            }
            catch (EndOfStreamException ex)
            {
                Fail(new InvalidDataException("Cabinet file is truncated", ex));
            }
        }

        /// <summary>
        /// Reports a damaged cabinet to ExtractError and throws.
        /// </summary>
        private void Fail(Exception ex)
        {
            if (ExtractError != null) ExtractError(this, new ExtractErrorHandlerEventArgs(ex.Message, ex));
            throw ex;
        }

        #endregion
    }

    /// <summary>
    /// One folder of a cabinet: where its data blocks start, how many there are, and (while
    /// extracting) their contents.
    /// </summary>
    internal class CabFolderEntry
    {
        public long DataStart;
        public int Blocks;
        public MemoryStream Data;
    }
}
