/*
 * Moves files between a remote FTP server, reached through one FtpHelper, and the local machine.
 * It downloads a single file or a whole remote tree into a cabinet file, copies a directory's
 * top-level files to a local folder, restores a cabinet by extracting each entry and uploading it,
 * and reads or rewrites hosts files. Each transfer operation subscribes its own handler to the
 * helper's TransferProgress event for the length of the call. That handler wraps the helper's
 * per-file progress in LRCabProgressEventArgs, using overall counts from four instance fields,
 * raises TransferProgress, then copies the subscriber's Cancel flag back. Every operation shares
 * these counters and resets them before its transfers start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Ralronix.CLR.CabinetLib;
using Ralronix.CLR.Common;

namespace Ralronix.CLR.FileTransfer
{
    public class LRFileUtility
    {
        #region Constructors

        public LRFileUtility()
        {
        }

        #endregion

        #region Fields - private

        private static readonly ILog log = LogManager.GetLogger();

        /// <summary>
        /// The one helper used by every operation on this instance, so address, credentials and
        /// port set through the properties below apply to all later calls.
        /// </summary>
        private FtpHelper _worker = new FtpHelper();

        //Progress vars for CopyDirectory and BackupDirectory
        private int _nFiles;
        /// <summary>
        /// 1-based number of the file now in transfer. It is incremented before each download or
        /// extraction starts, so events raised during the first file report 1.
        /// </summary>
        private int _nCurFileNum;
        /// <summary>
        /// Sum of the sizes of the non-directory entries in the listing. Restore sets it to -1
        /// because no byte total is taken from the cabinet.
        /// </summary>
        private int _nTotalSize;
        /// <summary>
        /// Bytes of files already finished. Handlers add the current file's progress to it; for
        /// example, with files of 100 and 50 bytes and 20 bytes of the second one done, CabProgress
        /// is 100 + 20 = 120 of 150.
        /// </summary>
        private int _nProgressSize;

        #endregion

        #region Events

        /// <summary>
        /// Raised from the helper's progress callbacks while an operation runs. The Cancel value a
        /// subscriber sets is copied back onto the helper's own event args.
        /// </summary>
        public event EventHandler<LRCabProgressEventArgs> TransferProgress;

        /// <summary>
        /// Raised once for each cabinet entry during Restore, before that entry is uploaded. It
        /// carries the stored name and the temporary local file.
        /// </summary>
        public event EventHandler<RestoredFileAvailableEventArgs> RestoredFileAvailable;

        #endregion

        #region Properties

        public IPAddress LRAddress
        {
            get
            {
                // Returns null while no address has been set. Otherwise it re-parses the helper's
                // stored string on every read.
                if ((Worker.IPAddress == null)) return null;
                return IPAddress.Parse(Worker.IPAddress);
            }
            set { Worker.IPAddress = ((value == null) ? null : value.ToString()); }
        }

        public string FtpUsername
        {
            get { return Worker.Username; }
            set { Worker.Username = value; }
        }

        public string FtpPassword
        {
            // Write-only: the value goes straight to the helper and cannot be read back through
            // this class.
            set { Worker.Password = value; }
        }

        /// <summary>
        /// The FTP server's port, 21 unless set.
        /// </summary>
        public int FtpPort
        {
            get { return Worker.Port; }
            set { Worker.Port = value; }
        }

        private FtpHelper Worker
        {
            get { return _worker; }
        }

        #endregion

        #region Single File Operations

        /// <summary>
        /// Downloads one remote file into a fresh temp file, then writes it into a new cabinet
        /// under the remote path rather than the temp name. The temp file is deleted in every
        /// outcome.
        /// </summary>
        public void BackupFile(string remoteFileName, string cabName)
        {
            if (log.IsInfoEnabled) log.InfoFormat("Back up file '{0}' to '{1}'", remoteFileName, cabName);

            // Stays empty unless GetTempFileName succeeds, so the finally block deletes only a
            // file that was actually created.
            string tempFileName = String.Empty;

            // Attached only for this call and detached in finally. If it stayed attached, later
            // operations would raise TransferProgress through two handlers.
            Worker.TransferProgress += BackupFile_TransferProgress;
            try
            {
                //Get and open a temp file. We use GetTempFileName() here instead of GetTempPath() as we 
                //want to make sure that the file doesn't exist (and we don't have to create it).
                tempFileName = System.IO.Path.GetTempFileName();

                //Download the file to the client
                Worker.DownloadFile(remoteFileName, tempFileName, true);

                //Backup the file out to the cab file
                Ralronix.CLR.CabinetLib.CabOut cabOut = new CabOut();
                cabOut.Open(cabName);
                cabOut.AddFile(tempFileName, remoteFileName);
                cabOut.Close();
            }
            catch (MUserCancelledException ex)
            {
                // A user cancellation is rethrown as it is, so callers can tell it apart from a
                // failure. Every other exception goes to MError.Cascade with the file and cabinet
                // names.
                throw ex;
            }
            catch (Exception ex)
            {
                MError.Cascade("UnableToBackupFile", ex, "remoteFile", remoteFileName, "cabName", cabName);
            }
            finally
            {
                Worker.TransferProgress -= BackupFile_TransferProgress;
                //Delete the temp file
                if (tempFileName != String.Empty) File.Delete(tempFileName);
            }

            if (log.IsInfoEnabled) log.Info("Back up file complete");
        }

        #region Helper Routines

        /// <summary>
        /// A single download is always file 1 of 1, and the internal constructor used here copies
        /// the file's progress and size into the overall values. With no subscribers no args are
        /// built and e.Cancel is left alone.
        /// </summary>
        private void BackupFile_TransferProgress(object sender, LRFileTransferProgressEventArgs e)
        {
            if (TransferProgress != null)
            {
                //Create a LRCabProgressEventArgs from the LRFileTransferProgressEventArgs
                LRCabProgressEventArgs cpea = new LRCabProgressEventArgs(e);

                // Invoke the event for our subscribers
                TransferProgress(this, cpea);

                if(log.IsInfoEnabled) log.InfoFormat("BackupFile Progress: {0} of {1} bytes transferred", e.CurrentFileProgress, e.CurrentFileSize);

                //Check the cancel flag
                e.Cancel = cpea.Cancel;
            }
        }

        #endregion

        #endregion

        #region Directory Based Operations

        /// <summary>
        /// Lists the remote tree recursively and totals its files. It then downloads each file
        /// through a temp file into one cabinet and closes it, and if delete is set it removes the
        /// listed remote entries. If anything fails, the partial cabinet is closed and deleted.
        /// </summary>
        public void BackupDirectory(string remoteDirectory, string cabName, bool delete)
        {
            if (log.IsInfoEnabled) log.InfoFormat("Back up directory '{0}' to '{1}' (delete={2})", remoteDirectory, cabName, delete);

            Worker.TransferProgress += BackupDirectory_TransferProgress;
            CabOut cabOut = new CabOut();
            try
            {
                //Get directory listing recursively
                List<IFtpFileInfo> fileList = Worker.ListDirectory(remoteDirectory, true);

                //Calculate what we need for callback
                _nFiles = 0;
                _nCurFileNum = 0;
                _nTotalSize = 0;
                _nProgressSize = 0;
                // The first pass only counts non-directory entries and sums their sizes, so events
                // raised during the downloads can report overall totals from the start.
                foreach (IFtpFileInfo f in fileList)
                {
                    if (!f.IsDirectory)
                    {
                        ++_nFiles;
                        _nTotalSize += f.Size;
                    }
                }

                //open the cab file
                cabOut.Open(cabName);

                //Go through the list of files and back them up
                _nCurFileNum = 0;
                // The second pass does the transfers in listing order. Directory entries are
                // skipped because their files appear in the recursive listing on their own.
                foreach (IFtpFileInfo f in fileList)
                {
                    if (!f.IsDirectory)
                    {
                        ++_nCurFileNum;

                        //term to store the file, temporarily
                        string filename = System.IO.Path.GetTempFileName();
                        // The temp file is removed even when the download or AddFile throws. The
                        // exception still reaches the outer catch blocks, which delete the
                        // cabinet.
                        try
                        {
                            //Download this file to a temporary file
                            Worker.DownloadFile(f.FullName, filename, true);
                            //Back it up out to the cab
                            cabOut.AddFile(filename, f.FullName);
                        }
                        finally
                        {
                            //Remove the temporary file
                            File.Delete(filename);
                        }

                        // Added only after the file is done, so the handler's sum of
                        // _nProgressSize and e.CurrentFileProgress never counts this file twice.
                        _nProgressSize += f.Size;
                    }
                }

                //Close (and write) the cab file
                cabOut.Close();

                // The listing is reversed first, so entries listed later, such as a directory's
                // contents when they follow it, are deleted before those listed earlier. Each
                // failed delete is dismissed and the loop goes on.
                if (delete)
                {
                    //We need to delete the directory and all of its subdirectories and files
                    fileList.Reverse();
                    foreach (IFtpFileInfo f in fileList)
                    {
                        try
                        {
                            Worker.DeleteFile(f.FullName);
                        }
                        catch (Exception ex)
                        {
                            MError.Dismiss(String.Format("Unable to delete remote file '{0}'", f.FullName), ex);
                        }
                    }
                }
            }
            catch (MUserCancelledException ex)
            {
                //Close and delete the cab file
                cabOut.Close();
                // A cancelled backup leaves no incomplete cabinet behind before the cancellation
                // is rethrown.
                File.Delete(cabName);
                throw ex;
            }
            catch (Exception ex)
            {
                //Close and delete the cab file
                cabOut.Close();
                // Other failures also remove the partial cabinet before being wrapped with the
                // directory and cabinet names.
                File.Delete(cabName);
                MError.Cascade("UnableToBackupDirectory", ex, "remoteDirectory", remoteDirectory, "cabName", cabName);
            }
            finally
            {
                Worker.TransferProgress -= BackupDirectory_TransferProgress;
                cabOut.Close();
            }

            if (log.IsInfoEnabled) log.Info("Back up directory complete");
        }

        #region Helper Routines

        /// <summary>
        /// Builds overall progress from the shared counters. For example, with 3 files totalling
        /// 300 bytes, the first of 120 bytes finished and 40 bytes of the second done, it reports
        /// file 2 of 3 and 160 of 300.
        /// </summary>
        private void BackupDirectory_TransferProgress(object sender, LRFileTransferProgressEventArgs e)
        {
            if (TransferProgress != null)
            {
                //Create a LRCabProgressEventArgs from the LRFileTransferProgressEventArgs
                LRCabProgressEventArgs le = new LRCabProgressEventArgs(e, _nCurFileNum, _nFiles, _nProgressSize + e.CurrentFileProgress, _nTotalSize);

                // Invoke the event for our subscribers
                TransferProgress(this, le);

                if (log.IsInfoEnabled) log.InfoFormat("BackupDirectory Progress: Overall: {0}/{1} File: {2} of {3} ({4}) {5}/{6}", le.CabProgress, le.CabSize, le.CurrentFileNum, le.TotalFileCount, le.CurrentFileName, le.CurrentFileProgress, le.CurrentFileSize);

                //Check the cancel flag
                e.Cancel = le.Cancel;
            }
        }

        #endregion

        /// <summary>
        /// Copies only the top-level files of the remote directory into localDirectory, keeping
        /// their names; subdirectories are neither copied nor deleted. Errors other than local
        /// directory creation are not wrapped here: they pass to the caller after the handler is
        /// detached.
        /// </summary>
        public void CopyDirectory(string remoteDirectory, string localDirectory, bool delete)
        {
            if (log.IsInfoEnabled) log.InfoFormat("Copy directory '{0}' to '{1}' (delete={2})", remoteDirectory, localDirectory, delete);

            // A missing local directory is created. If creation fails, the error is passed to
            // MError.Cascade as DirectoryDoesNotExist.
            if (!Directory.Exists(localDirectory))
            {
                try
                {
                    Directory.CreateDirectory(localDirectory);
                }
                catch (Exception ex)
                {
                    MError.Cascade("DirectoryDoesNotExist", ex, "directory", localDirectory);
                }
            }

            Worker.TransferProgress += CopyDirectory_TransferProgress;
            try
            {
                //Get directory listing (top-level directory only)
                List<IFtpFileInfo> fileList = Worker.ListDirectory(remoteDirectory, false);

                //Calculate what we need for callback
                _nFiles = 0;
                _nCurFileNum = 0;
                _nTotalSize = 0;
                _nProgressSize = 0;
                foreach (IFtpFileInfo f in fileList)
                {
                    if (!f.IsDirectory)
                    {
                        ++_nFiles;
                        _nTotalSize += f.Size;
                    }
                }

                //Go through the list of files and copy them
                _nCurFileNum = 0;
                foreach (IFtpFileInfo f in fileList)
                {
                    //We cannot copy down directories (because ftp directory names are listed with a trailing '/')
                    if (!f.IsDirectory)
                    {
                        ++_nCurFileNum;

                        // Path.Combine returns f.Name unchanged when it is rooted, and a name such
                        // as "..\x" resolves outside localDirectory. The check rejects both
                        // through MError.Throw before anything is downloaded.
                        string localFileName = System.IO.Path.Combine(localDirectory, f.Name);
                        if (!IsWithinDirectory(localDirectory, localFileName)) MError.Throw("InvalidInput", "function", "CopyDirectory", "param", "remoteFileName", "value", f.Name);
                        //Download this file to the local directory
                        Worker.DownloadFile(f.FullName, localFileName, true);

                        // Counted after the download finishes, in the same way as in
                        // BackupDirectory.
                        _nProgressSize += f.Size;
                    }
                }

                // Only the top-level files are deleted from the server, and only after all of them
                // were downloaded. A failed delete is dismissed and does not stop the loop.
                if (delete)
                {
                    foreach (IFtpFileInfo f in fileList)
                    {
                        try
                        {
                            //We cannot delete directories (because ftp directory names are listed with a trailing '/')
                            if (!f.IsDirectory) Worker.DeleteFile(f.FullName);
                        }
                        catch (Exception ex)
                        {
                            MError.Dismiss(String.Format("Unable to delete remote file '{0}'", f.FullName), ex);
                        }
                    }
                }
            }
            finally
            {
                Worker.TransferProgress -= CopyDirectory_TransferProgress;
            }

            if (log.IsInfoEnabled) log.Info("Copy directory complete");
        }

        #region Helper Routines

        /// <summary>
        /// Same overall progress as in BackupDirectory, taken from the counters that CopyDirectory
        /// maintains.
        /// </summary>
        private void CopyDirectory_TransferProgress(object sender, LRFileTransferProgressEventArgs e)
        {
            if (TransferProgress != null)
            {
                //Create a LRCabProgressEventArgs from the LRFileTransferProgressEventArgs
                LRCabProgressEventArgs le = new LRCabProgressEventArgs(e, _nCurFileNum, _nFiles, _nProgressSize + e.CurrentFileProgress, _nTotalSize);

                // Invoke the event for our subscribers
                TransferProgress(this, le);

                if (log.IsInfoEnabled) log.InfoFormat("CopyDirectory Progress: Overall: {0}/{1} File: {2} of {3} ({4}) {5}/{6}", le.CabProgress, le.CabSize, le.CurrentFileNum, le.TotalFileCount, le.CurrentFileName, le.CurrentFileProgress, le.CurrentFileSize);

                //Check the cancel flag
                e.Cancel = le.Cancel;
            }
        }

        /// <summary>
        /// Resolves both paths to full form and tests the prefix without regard to case. A null or
        /// empty directory means the current directory. The separator is appended so that "C:\data"
        /// is not taken as containing "C:\database\f".
        /// </summary>
        private static bool IsWithinDirectory(string directory, string path)
        {
            string basePath = Path.GetFullPath(String.IsNullOrEmpty(directory) ? "." : directory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #endregion

        /// <summary>
        /// Extract drives the work: ExtractOpen picks a temp file for each entry, and ExtractClose
        /// notifies subscribers, uploads the file to its stored name and deletes the temp file. A
        /// missing cabinet throws FileNotFoundException before anything is opened.
        /// </summary>
        public void Restore(string cabFile)
        {
            if (log.IsInfoEnabled) log.InfoFormat("Restore Cab File '{0}'", cabFile);

            if (!File.Exists(cabFile))
            {
                throw new FileNotFoundException("FileNotFound", cabFile);
            }

            CabIn cabIn = new CabIn();
            cabIn.Open(cabFile);

            //Calculate what we need for callback
            _nFiles = cabIn.GetNumFiles();
            _nCurFileNum = 0;
            _nProgressSize = 0;
            _nTotalSize = -1;

            // Both handlers are attached to the local CabIn and live only as long as it does, so
            // only the helper's handler is detached in finally.
            cabIn.ExtractOpen += Restore_CabExtractOpen;
            cabIn.ExtractClose += Restore_CabExtractClose;

            Worker.TransferProgress += Restore_TransferProgress;
            try
            {
                cabIn.Extract();
            }
            catch (MUserCancelledException ex)
            {
                // Cancellation is rethrown as it is; any other failure is wrapped with the cabinet
                // path and the server address.
                throw ex;
            }
            catch (Exception ex)
            {
                MError.Cascade("RestoreFailed", ex, "cabFile", cabFile, "ipAddress", LRAddress.ToString());
            }
            finally
            {
                // The cabinet is closed and the helper's handler detached whether extraction
                // finished, was cancelled or failed.
                cabIn.Close();
                Worker.TransferProgress -= Restore_TransferProgress;
            }
        }

        #region Helper Routines

        /// <summary>
        /// Reports the entry number set by ExtractOpen against the cabinet's file count, with
        /// CabSize as -1.
        /// </summary>
        private void Restore_TransferProgress(object sender, LRFileTransferProgressEventArgs e)
        {
            if (TransferProgress != null)
            {
                //Create a LRCabProgressEventArgs from the LRFileTransferProgressEventArgs
                LRCabProgressEventArgs le = new LRCabProgressEventArgs(e, _nCurFileNum, _nFiles, _nProgressSize + e.CurrentFileProgress, _nTotalSize);

                // Invoke the event for our subscribers
                TransferProgress(this, le);

                if (log.IsInfoEnabled) log.InfoFormat("Restore Progress: Overall: {0}/{1} File: {2} of {3} ({4}) {5}/{6}", le.CabProgress, le.CabSize, le.CurrentFileNum, le.TotalFileCount, le.CurrentFileName, le.CurrentFileProgress, le.CurrentFileSize);

                //Check the cancel flag
                e.Cancel = le.Cancel;
            }
        }

        /// <summary>
        /// Extracts each entry to a new temp file and counts it, so progress events raised while it
        /// uploads report its 1-based number.
        /// </summary>
        private void Restore_CabExtractOpen(object sender, ExtractOpenHandlerEventArgs args)
        {
            args.FileName = Path.GetTempFileName();
            ++_nCurFileNum;
        }

        /// <summary>
        /// Runs once per extracted entry, in this order: notify subscribers, upload the temp file
        /// to its stored name, retry once, delete the temp file. Exceptions are not thrown out of
        /// this callback; they are stored on args.Exception.
        /// </summary>
        private void Restore_CabExtractClose(object sender, ExtractCloseHandlerEventArgs args)
        {
            try
            {
                if (RestoredFileAvailable != null) RestoredFileAvailable(this, new RestoredFileAvailableEventArgs(args.StoreName, args.FileName));

                //Upload file that was extracted from cab
                try
                {
                    Worker.UploadFile(args.FileName, args.StoreName);
                }
                catch (MUserCancelledException ex)
                {
                    MError.Dismiss("User cancelled UploadFile", ex);
                    // A cancellation during upload is recorded on the args instead of being
                    // thrown, and the temp-file delete after the try block is skipped.
                    args.Exception = ex;
                }
                catch (Exception e)
                {
                    // An inner "unable to connect" message or an inner IOException is handed to
                    // MError.Cascade. Anything it throws lands in the outer catch and is stored on
                    // args.
                    if ((e.InnerException != null))
                    {
                        if (e.InnerException.Message.ToLower().Contains("unable to connect") || (e.InnerException is IOException))
                        {
                            MError.Cascade(e);
                        }
                    }

                    if (log.IsInfoEnabled) log.InfoFormat("UploadFileFailed on first attempt. Directory might not exist. Destination='{0}'", args.StoreName);

                    //One possibility here is that the directory doesn't exist. Illegal as it is, some RA extensions in hosts files exist in different directories
                    //and we fix this by just creating the directory anyway.
                    MError.Dismiss("First attempt failed, going to retry", e);

                    // Creates the stored name's parent directory on the server and uploads exactly
                    // once more. A second failure goes to the outer catch and skips the temp-file
                    // delete.
                    Worker.CreateDirectory(Path.GetDirectoryName(args.StoreName));
                    Worker.UploadFile(args.FileName, args.StoreName);

                    if (log.IsInfoEnabled) log.InfoFormat("Second attempt at uploading {0} was successful", args.StoreName);
                }
                //As often as we can, clean up afterwards (before cab file is finished) to help limit server disk space
                File.Delete(args.FileName);
            }
            catch (Exception ex)
            {
                //Pass on exception and limit unnecessary restore
                MError.Dismiss("Exception in extract callback. Passing on to terminate cab extraction", ex);
                args.Exception = ex;
            }
        }

        #endregion

        #region Host file based operations

        #region Operations that use ftp as their transport

        /// <summary>
        /// Downloads the server's fixed hosts path to a local file. Cancellation is rethrown; other
        /// errors are wrapped with the destination name.
        /// </summary>
        public void BackupHostsFile(string destinationFileName)
        {
            if (log.IsInfoEnabled) log.InfoFormat("BackupHostsFile to '{0}'", destinationFileName);

            try
            {
                Worker.DownloadFile("/root/etc/hosts", destinationFileName, true);
            }
            catch (MUserCancelledException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MError.Cascade("BackupHostsFileFailed", ex, "destinationFileName", destinationFileName);
            }
        }

        /// <summary>
        /// Overwrites the server's fixed hosts path with a local file, using the same error
        /// handling as BackupHostsFile.
        /// </summary>
        public void RestoreHostsFile(string sourceFileName)
        {
            if (log.IsInfoEnabled) log.InfoFormat("RestoreHostsFile from '{0}'", sourceFileName);

            try
            {
                Worker.UploadFile(sourceFileName, "/root/etc/hosts");
            }
            catch (MUserCancelledException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MError.Cascade("RestoreHostsFileFailed", ex, "sourceFileName", sourceFileName);
            }
        }

        #endregion

        #region Operations that require file being present on local filesystem

        public static string ParseHostName(string hostsFile, string ipAddress)
        {
            if (ipAddress == null) MError.Throw("InvalidInput", "function", "ParseHostName", "param", "ipAddress", "value", "<null>");

            using (StreamReader hfStreamReader = new StreamReader(hostsFile))
            {
                string line = "";
                while ((line = hfStreamReader.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Only trimmed lines that begin with a digit count as entries, so comment
                    // lines starting with '#' and addresses starting with ':' are skipped.
                    if ((line.Length > 0) && "0123456789".Contains(Convert.ToString(line[0])))
                    {
                        String[] parsedLine = line.Split(new Char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        // A line with an address but no name is passed over rather than matched.
                        if ((parsedLine.Length > 1) && (ipAddress == parsedLine[0]))
                        {
                            string hostName = parsedLine[1];
                            return hostName;
                        }
                    }
                }
            }

            return null;
        }

        public static void UpdateHostIPAddress(string hostsFile, string oldIPAddress, string newIPAddress)
        {
            if (oldIPAddress == null) MError.Throw("InvalidInput", "function", "UpdateHostIPAddress", "param", "oldIPAddress", "value", "<null>");
            if (newIPAddress == null) MError.Throw("InvalidInput", "function", "UpdateHostIPAddress", "param", "newIPAddress", "value", "<null>");

            bool ipAddressWasReplaced = false;

            //Create a string that will be the new file
            StringBuilder newFileContents = new StringBuilder();

            //Open the old file
            using (StreamReader hfStreamReader = new StreamReader(hostsFile))
            {
                string line = "";
                while ((line = hfStreamReader.ReadLine()) != null)
                {
                    //Replace line contents if oldIpAddress is the address field
                    string trimmedLine = line.TrimStart();
                    String[] fields = trimmedLine.Split(new Char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if ((fields.Length > 0) && (fields[0] == oldIPAddress))
                    {
                        // The length difference is the count of leading whitespace characters, and
                        // Substring(oldIPAddress.Length) keeps the rest of the line after the old
                        // address.
                        line = line.Substring(0, line.Length - trimmedLine.Length) + newIPAddress + trimmedLine.Substring(oldIPAddress.Length);
                        ipAddressWasReplaced = true;
                    }

                    //Write out the line
                    newFileContents.Append(line);
                    newFileContents.Append("\n");
                }
            }

            // The check runs before anything is written, so a file with no matching line is left
            // unchanged.
            if (!ipAddressWasReplaced) MError.Throw("ExistingIPNotFoundInHostsFile", "oldIPAddress", oldIPAddress);

            //Write the new hosts file
            using (StreamWriter hfStreamWriter = new StreamWriter(hostsFile, false, System.Text.Encoding.ASCII))
            {
                hfStreamWriter.Write(newFileContents.ToString());
            }
        }

        #endregion

        #endregion

    }
}
