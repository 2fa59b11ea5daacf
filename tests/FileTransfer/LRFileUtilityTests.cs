/*
 * Tests LRFileUtility against real FTP servers created by FtpServer. Each test holds its servers
 * in using blocks, so every child process and served folder goes away with the test. Each test
 * instance also gets its own local temporary folder for cabinets and copied files; the constructor
 * creates it and Dispose deletes it recursively. Connect points a utility at a server's loopback
 * port and credentials. Bytes gives repeatable content per seed, and Tree reduces a folder to one
 * sorted string, so whole trees compare with a single Assert.Equal.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Ralronix.CLR.Common;
using Ralronix.CLR.FileTransfer;
using Xunit;

namespace Ralronix.Tests.FileTransfer
{
    /// <summary>
    /// LRFileUtility against the FTP stand-in (pyftpdlib), with cabinets written and read by
    /// CabOut/CabIn.
    /// </summary>
    public class LRFileUtilityTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps folders apart, since xUnit builds a new instance for every test and tests
        /// can run side by side.
        /// </summary>
        readonly string _temp = Path.Combine(Path.GetTempPath(), "lrft-" + Guid.NewGuid().ToString("N"));

        public LRFileUtilityTests()
        {
            Directory.CreateDirectory(_temp);
        }

        public void Dispose()
        {
            Directory.Delete(_temp, true);
        }

        static LRFileUtility Connect(FtpServer server)
        {
            LRFileUtility util = new LRFileUtility();
            util.LRAddress = IPAddress.Loopback;
            util.FtpPort = server.Port;
            util.FtpUsername = FtpServer.User;
            util.FtpPassword = FtpServer.Password;
            return util;
        }

        /// <summary>
        /// The same count and seed always give the same bytes, so expected content can be rebuilt
        /// later instead of kept.
        /// </summary>
        static byte[] Bytes(int count, int seed)
        {
            byte[] data = new byte[count];
            new Random(seed).NextBytes(data);
            return data;
        }

        /// <summary>
        /// Files under root as "relative path: length/hash" lines, for comparing two trees.
        /// </summary>
        static string Tree(string root)
        {
            // Each path is cut to its part below root, so trees under different roots can match.
            // MD5 is used only as a content fingerprint, and the ordinal sort removes any
            // dependence on enumeration order or culture.
            return String.Join("\n", Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(root.Length) + ":" + Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(File.ReadAllBytes(f))))
                .OrderBy(s => s, StringComparer.Ordinal));
        }

        [Fact]
        public void BackupDirectory_ThenRestore_RebuildsTheTreeOnAnotherServer()
        {
            string cab = Path.Combine(_temp, "backup.cab");
            using (FtpServer source = new FtpServer())
            using (FtpServer target = new FtpServer())
            {
                // The tree covers a text file, an empty file, a 70000-byte binary in a subfolder
                // and a name with spaces two levels down.
                source.Put("/data/a.txt", Encoding.ASCII.GetBytes("alpha"));
                source.Put("/data/empty.txt", new byte[0]);
                source.Put("/data/sub/b.bin", Bytes(70000, 1));
                source.Put("/data/sub/deeper/c with space.txt", Bytes(5, 2));
                // Taken before the backup, because passing true deletes the source tree.
                string before = Tree(source.Local("/data"));

                LRFileUtility util = Connect(source);
                LRCabProgressEventArgs last = null;
                // Only the last progress event is kept, since it should carry the final totals.
                util.TransferProgress += (s, e) => last = e;
                util.BackupDirectory("/data", cab, true);

                // Four means files only, without folders. CabProgress equal to CabSize shows the
                // last event reports the whole cabinet as written.
                Assert.Equal(4, last.TotalFileCount);
                Assert.Equal(last.CabSize, last.CabProgress);
                // delete: the tree under /data is gone, children before their folders
                Assert.Empty(Directory.GetFileSystemEntries(source.Local("/data")));

                // The cabinet is restored to a second, empty server, and the tree must reappear
                // under the same remote path /data.
                Connect(target).Restore(cab);
                Assert.Equal(before, Tree(target.Local("/data")));
            }
        }

        [Fact]
        public void CopyDirectory_CopiesTopLevelFilesAndDeletesThem()
        {
            // This folder is not created here, so the listing below only succeeds if CopyDirectory
            // creates it.
            string local = Path.Combine(_temp, "logs");
            using (FtpServer server = new FtpServer())
            {
                server.Put("/log/a.log", Bytes(20000, 3));
                server.Put("/log/b.log", Encoding.ASCII.GetBytes("b"));
                // The file in a subfolder checks that only top-level files are copied.
                server.Put("/log/old/c.log", Encoding.ASCII.GetBytes("c"));

                Connect(server).CopyDirectory("/log", local, true);

                Assert.Equal(new[] { "a.log", "b.log" }, Directory.GetFileSystemEntries(local).Select(Path.GetFileName).OrderBy(s => s));
                Assert.Equal(Bytes(20000, 3), File.ReadAllBytes(Path.Combine(local, "a.log")));
                // Only the subfolder is left on the server: both copied files were deleted, and
                // old with its c.log was not touched.
                Assert.Equal(new[] { "old" }, Directory.GetFileSystemEntries(server.Local("/log")).Select(Path.GetFileName));
            }
        }

        [Fact]
        public void HostsFile_BackupEditRestore()
        {
            string hosts = Path.Combine(_temp, "hosts");
            using (FtpServer server = new FtpServer())
            {
                server.Put("/root/etc/hosts", Encoding.ASCII.GetBytes("# hosts\r\n127.0.0.1\tlocalhost\r\n10.0.0.5   lr-head lr\r\n10.0.0.55\tlr-spare\r\n"));
                LRFileUtility util = Connect(server);

                util.BackupHostsFile(hosts);
                Assert.Equal("lr-head", LRFileUtility.ParseHostName(hosts, "10.0.0.5"));
                Assert.Null(LRFileUtility.ParseHostName(hosts, "10.0.0.50"));

                // an address that is not there is an error and leaves the file as it was
                Exception ex = Assert.Throws<ApplicationException>(() => LRFileUtility.UpdateHostIPAddress(hosts, "10.9.9.9", "10.0.0.6"));
                Assert.StartsWith("ExistingIPNotFoundInHostsFile", ex.Message);
                // CRLF still present shows the failed update did not rewrite the file.
                Assert.Contains("\r\n", File.ReadAllText(hosts));

                LRFileUtility.UpdateHostIPAddress(hosts, "10.0.0.5", "10.0.0.6");
                util.RestoreHostsFile(hosts);
                Assert.Equal("# hosts\n127.0.0.1\tlocalhost\n10.0.0.6   lr-head lr\n10.0.0.55\tlr-spare\n", File.ReadAllText(server.Local("/root/etc/hosts")));
            }
        }

        [Fact]
        public void Cancel_StopsBackupAndRestore()
        {
            string cab = Path.Combine(_temp, "cancel.cab");
            using (FtpServer server = new FtpServer())
            {
                server.Put("/data/big.bin", Bytes(200000, 4));
                server.Put("/data/small.txt", Bytes(10, 5));
                LRFileUtility util = Connect(server);
                // Made before any handler is attached, without deleting, so a complete cabinet is
                // available for the restore half of the test.
                util.BackupDirectory("/data", cab, false);

                int events = 0;
                // Every event is counted and asks to cancel.
                util.TransferProgress += (s, e) => { events++; e.Cancel = true; };

                // backup: the first progress event cancels, the half-made cabinet is deleted
                string cancelled = Path.Combine(_temp, "cancelled.cab");
                Assert.Throws<MUserCancelledException>(() => util.BackupDirectory("/data", cancelled, true));
                // One event shows the backup stopped at the very first progress report.
                Assert.Equal(1, events);
                Assert.False(File.Exists(cancelled));
                // The source file survives because the cancel came before the delete step.
                Assert.True(File.Exists(server.Local("/data/big.bin")));

                // restore: the cancel passes out of the cabinet reader, the next file is not sent
                File.Delete(server.Local("/data/big.bin"));
                File.Delete(server.Local("/data/small.txt"));
                Assert.Throws<MUserCancelledException>(() => util.Restore(cab));
                // Restore raised exactly one more event, two in total, before it stopped.
                Assert.Equal(2, events);
                // At most one file: the one in progress when the cancel came may already have been
                // written.
                Assert.True(Directory.GetFiles(server.Local("/data")).Length <= 1);
            }
        }

        [Fact]
        public void Restore_RefusesDamagedCabinets()
        {
            string cab = Path.Combine(_temp, "good.cab");
            using (FtpServer server = new FtpServer())
            {
                server.Put("/data/a.bin", Bytes(50000, 6));
                server.Put("/data/b.bin", Bytes(50000, 7));
                LRFileUtility util = Connect(server);
                util.BackupDirectory("/data", cab, true);

                // one changed byte in the second data block: nothing is restored
                byte[] damaged = File.ReadAllBytes(cab);
                // XOR with 0xFF flips every bit of the byte 20000 bytes before the end.
                damaged[damaged.Length - 20000] ^= 0xFF;
                string bad = Path.Combine(_temp, "bad.cab");
                File.WriteAllBytes(bad, damaged);
                Exception ex = Assert.Throws<ApplicationException>(() => util.Restore(bad));
                Assert.StartsWith("RestoreFailed", ex.Message);
                // The InvalidDataException inside RestoreFailed shows the cabinet reader found the
                // damage. The empty folder that follows shows that no file reached the server.
                Assert.IsType<InvalidDataException>(ex.InnerException);
                Assert.Empty(Directory.GetFiles(server.Local("/data")));

                // cut short, and not a cabinet at all
                string cut = Path.Combine(_temp, "cut.cab");
                // Keeps the first half of the damaged cabinet.
                File.WriteAllBytes(cut, damaged.Take(damaged.Length / 2).ToArray());
                Assert.StartsWith("RestoreFailed", Assert.Throws<ApplicationException>(() => util.Restore(cut)).Message);
                // Put returns the local path, which serves as the cabinet path. For a file of
                // random bytes, InvalidDataException comes out unwrapped, unlike the two cases
                // above.
                Assert.Throws<InvalidDataException>(() => util.Restore(server.Put("/x.txt", Bytes(100, 8))));
            }
        }
    }
}
