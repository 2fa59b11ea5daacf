/*
 * Moves files between the local disk and an FTP server, and lists, deletes and creates remote
 * directories. Every request is built by CreateRequest from the shared address, port and
 * credentials, with passive, binary and non-kept-alive settings. A download first reads the file
 * size from a LIST reply so progress can report a total. Both transfer directions then stream
 * through Copy, which raises TransferProgress and aborts on cancel. Other transfer failures are
 * wrapped through MError.Cascade, while cancellation passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Ralronix.CLR.Common;

namespace Ralronix.CLR.FileTransfer
{
    /// <summary>
    /// FTP transfers to and from the instrument (passive, binary). Each transfer raises
    /// TransferProgress; a handler that sets Cancel stops it with an MUserCancelledException.
    /// </summary>
    public class FtpHelper
    {
        #region Constructors

        public FtpHelper()
        {
        }

        #endregion

        #region Fields - private

        /// <summary>
        /// Each read in Copy moves at most this many bytes, so progress events come at most once
        /// per 8192 bytes.
        /// </summary>
        private const int BufferSize = 8192;

        private string _ipAddress;
        private string _username;
        private string _password;
        private int _port = 21;

        #endregion

        #region Events

        /// <summary>
        /// Raised from inside Copy on the calling thread after each block, with bytes moved so far
        /// and the total. For a download the total comes from the LIST reply, and for an upload
        /// from the local file length.
        /// </summary>
        public event EventHandler<LRFileTransferProgressEventArgs> TransferProgress;

        #endregion

        #region Properties

        public string IPAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// The server's control port, 21 unless set.
        /// </summary>
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        #endregion

        #region Transfers

        public void DownloadFile(string remoteFileName, string localFileName, bool overwrite)
        {
            // This check runs before any network call, so an existing file with overwrite false
            // fails without contacting the server.
            if (!overwrite && File.Exists(localFileName)) MError.Throw("DestinationFileAlreadyExists", "localFile", localFileName);

            // GetFileSize is outside the try, so its GetFileSizeFailed error reaches the caller as
            // is and is not rewrapped as DownloadFailed.
            int size = GetFileSize(remoteFileName);
            try
            {
                FtpWebRequest request = CreateRequest(remoteFileName, WebRequestMethods.Ftp.DownloadFile);
                // FileMode.Create truncates an existing local file. The three usings dispose the
                // file, the remote stream and the response in reverse order, also when Copy
                // throws.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream remote = response.GetResponseStream())
                using (FileStream local = new FileStream(localFileName, FileMode.Create, FileAccess.Write))
                {
                    Copy(request, remote, local, remoteFileName, size);
                }
            }
            catch (MUserCancelledException)
            {
                // Cancellation is rethrown unwrapped so callers can tell it apart from a failure,
                // which the next catch wraps.
                throw;
            }
            catch (Exception ex)
            {
                MError.Cascade("DownloadFailed", ex, "remoteFile", remoteFileName, "localFile", localFileName);
            }
        }

        public void UploadFile(string localFileName, string remoteFileName)
        {
            try
            {
                FtpWebRequest request = CreateRequest(remoteFileName, WebRequestMethods.Ftp.UploadFile);
                using (FileStream local = File.OpenRead(localFileName))
                {
                    request.ContentLength = local.Length;
                    using (Stream remote = request.GetRequestStream())
                    {
                        Copy(request, local, remote, remoteFileName, (int)local.Length);
                    }
                }
                // The reply is fetched only after the request stream has been disposed, which ends
                // the uploaded data.
                request.GetResponse().Close();
            }
            catch (MUserCancelledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                MError.Cascade("UploadFailed", ex, "localFile", localFileName, "remoteFile", remoteFileName);
            }
        }

        #endregion

        #region Directory Operations

        /// <summary>
        /// Lists a directory; with recursive, each directory is followed by its own contents.
        /// </summary>
        public List<IFtpFileInfo> ListDirectory(string directory, bool recursive)
        {
            List<IFtpFileInfo> list = new List<IFtpFileInfo>();
            // One list is shared across the recursion, so each directory entry is followed
            // directly by everything beneath it.
            ListDirectory(directory, recursive, list);
            return list;
        }

        /// <summary>
        /// Deletes a file, or an empty directory when the name ends with '/' (as FtpFileInfo.FullName
        /// gives directories).
        /// </summary>
        public void DeleteFile(string remoteFileName)
        {
            // A trailing '/' selects RemoveDirectory on the trimmed path. For example,
            // "/data/logs/" removes "/data/logs", while "/data/a.txt" deletes the file.
            FtpWebRequest request = remoteFileName.EndsWith("/") ?
                CreateRequest(remoteFileName.TrimEnd('/'), WebRequestMethods.Ftp.RemoveDirectory) :
                CreateRequest(remoteFileName, WebRequestMethods.Ftp.DeleteFile);
            request.GetResponse().Close();
        }

        /// <summary>
        /// Makes the directory and any missing directories above it.
        /// </summary>
        public void CreateDirectory(string directory)
        {
            // Backslashes are turned into '/' and empty segments are dropped. So "\a\b\" and "a/b"
            // both give ["a","b"], and the loop requests "/a" and then "/a/b".
            string[] parts = directory.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string path = "";
            for (int i = 0; i < parts.Length; i++)
            {
                path += "/" + parts[i];
                try
                {
                    CreateRequest(path, WebRequestMethods.Ftp.MakeDirectory).GetResponse().Close();
                }
                catch (WebException)
                {
                    // Directories above the last one usually exist already
                    if (i == parts.Length - 1) throw;
                }
            }
        }

        #endregion

        #region Helper Routines

        private FtpWebRequest CreateRequest(string remotePath, string method)
        {
            UriBuilder uri = new UriBuilder("ftp", _ipAddress, _port, remotePath.Replace('\\', '/'));
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri.Uri);
            request.Method = method;
            request.Credentials = new NetworkCredential(_username, _password);
            request.UseBinary = true;
            request.UsePassive = true;
            // With KeepAlive false, each request opens its own control connection. A download
            // therefore uses two: one for the size LIST and one for the transfer.
            request.KeepAlive = false;
            // A null Proxy sends the request straight to the server and bypasses any system proxy.
            request.Proxy = null;
            return request;
        }

        /// <summary>
        /// Reads the size from the file's LIST line: SIZE is refused by servers in ASCII mode, and
        /// FtpWebRequest does not always switch to binary before it.
        /// </summary>
        private int GetFileSize(string remoteFileName)
        {
            try
            {
                FtpWebRequest request = CreateRequest(remoteFileName, WebRequestMethods.Ftp.ListDirectoryDetails);
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    // Only the first reply line is read. Path "" is passed because only Size and
                    // IsDirectory of the parsed entry are used.
                    string line = reader.ReadLine();
                    FtpFileInfo info = FtpFileInfo.Parse("", line ?? "");
                    // A missing line, an unparsable line or a directory entry all throw here, and
                    // the catch below wraps them as GetFileSizeFailed.
                    if ((info == null) || info.IsDirectory) MError.Throw("InvalidServerResponse", "command", "LIST", "response", line);
                    return info.Size;
                }
            }
            catch (Exception ex)
            {
                MError.Cascade("GetFileSizeFailed", ex, "remoteFile", remoteFileName);
                return -1;
            }
        }

        private void ListDirectory(string directory, bool recursive, List<IFtpFileInfo> list)
        {
            // TrimEnd removes every trailing slash before one is added back, so "logs", "logs/"
            // and "logs\\" all become "logs/". Parse needs this because it builds FullName as path
            // plus name.
            string path = directory.Replace('\\', '/').TrimEnd('/') + "/";
            List<FtpFileInfo> entries = new List<FtpFileInfo>();
            FtpWebRequest request = CreateRequest(path, WebRequestMethods.Ftp.ListDirectoryDetails);
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    FtpFileInfo info = FtpFileInfo.Parse(path, line);
                    if (info != null) entries.Add(info);
                }
            }
            // The listing is read fully and its response disposed before any recursion, so only
            // one listing connection is open at a time.
            foreach (FtpFileInfo info in entries)
            {
                list.Add(info);
                if (recursive && info.IsDirectory) ListDirectory(info.FullName, true, list);
            }
        }

        /// <summary>
        /// Copies the data of one transfer, raising TransferProgress after each block.
        /// </summary>
        private void Copy(FtpWebRequest request, Stream source, Stream destination, string fileName, int size)
        {
            byte[] buffer = new byte[BufferSize];
            int progress = 0;
            int n;
            // Read returns 0 only at end of stream. With full 8192-byte reads, a 20000-byte file
            // reports progress 8192, 16384 and 20000 against size 20000.
            while ((n = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, n);
                progress += n;
                // Without a subscriber no event is raised, so a transfer can then only end by
                // finishing or failing.
                if (TransferProgress != null)
                {
                    LRFileTransferProgressEventArgs e = new LRFileTransferProgressEventArgs(fileName, progress, size);
                    TransferProgress(this, e);
                    if (e.Cancel)
                    {
                        // The request is aborted before the throw so the transfer stops; the
                        // exception then passes through the callers' MUserCancelledException
                        // catch.
                        request.Abort();
                        throw new MUserCancelledException();
                    }
                }
            }
        }

        #endregion
    }
}
