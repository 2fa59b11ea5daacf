/*
 * Starts an FTP server as a child Python process for tests and removes it again on Dispose. The
 * constructor creates a uniquely named temporary folder and finds a free loopback port by binding
 * a listener to port 0 and releasing it. It then launches pyftpdlib with write access (-w) and
 * blocks until the server's standard error reports that it has started. Put and Local map the
 * paths a client sees to files under Root, so tests can seed and inspect the served tree directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ralronix.Tests.FileTransfer
{
    /// <summary>
    /// Runs Debian's pyftpdlib (package python3-pyftpdlib) as the instrument's FTP server: a child
    /// process on 127.0.0.1 and a free port, serving a new temporary folder to user/pwd.
    /// </summary>
    public sealed class FtpServer : IDisposable
    {
        public const string User = "user";
        public const string Password = "pwd";

        readonly Process _process;

        public string Root { get; }
        public int Port { get; }

        public FtpServer()
        {
            Root = Path.Combine(Path.GetTempPath(), "ftproot-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // Port 0 makes the operating system choose a free port. The listener is stopped right
            // away so that the child process can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // Set from the stderr reader callback, which runs on another thread, when pyftpdlib
            // logs its start line; the constructor waits on it.
            ManualResetEvent started = new ManualResetEvent(false);
            // Tries the absolute path first; otherwise the name is resolved through PATH.
            string python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            _process = new Process();
            _process.StartInfo = new ProcessStartInfo(python,
                String.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -d \"{1}\" -w -u {2} -P {3}", Port, Root, User, Password))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // pyftpdlib writes its log to standard error, so that stream is the one watched for
            // the start line.
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("starting FTP server")) started.Set(); };
            // Output lines are discarded, but both redirected streams are read so the child cannot
            // stall on a full pipe.
            _process.OutputDataReceived += (s, e) => { };
            _process.Start();
            _process.BeginErrorReadLine();
            _process.BeginOutputReadLine();
            // After 10000 ms without the start line, Dispose kills the child and deletes the
            // folder before the exception is thrown.
            if (!started.WaitOne(10000))
            {
                Dispose();
                throw new InvalidOperationException("pyftpdlib did not start (apt-get install python3-pyftpdlib)");
            }
        }

        /// <summary>
        /// Creates a file under the served folder; remotePath is the path a client sees.
        /// </summary>
        public string Put(string remotePath, byte[] data)
        {
            string local = Local(remotePath);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, data);
            return local;
        }

        public string Local(string remotePath)
        {
            // Leading slashes are trimmed because Path.Combine returns a rooted second argument on
            // its own. For example, "/data/a.txt" becomes Root/data/a.txt.
            return Path.Combine(Root, remotePath.TrimStart('/'));
        }

        public void Dispose()
        {
            // InvalidOperationException from HasExited or Kill is ignored, so the process handle
            // is still released and the folder still removed.
            try { if (!_process.HasExited) _process.Kill(); _process.WaitForExit(5000); } catch (InvalidOperationException) { }
            _process.Dispose();
            // An IOException during the recursive delete is ignored, and the temporary folder is
            // left behind.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
