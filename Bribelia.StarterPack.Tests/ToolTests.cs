/*
 * Unit tests for the helper libraries. They cover command-line quoting and tokenizing, the
 * updater's pending file operations, crash report serialisation, sending reports over HTTP and
 * SMTP, and the interactive crash dialog. Others cover downloads and Atom feeds, the resources
 * embedded in the setup assembly, glob matching and opening registry keys. Network tests talk to a
 * TestServer or to a hand-written SMTP exchange on loopback. Registry tests rely on the sandboxed
 * registry set up by the base class.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Bribelia.StarterPack.Updater;
using Cyberen.CrashReporting;
using Cyberen.ShellTools;
using Microsoft.Win32;
using Xunit;

namespace Bribelia.StarterPack.Tests
{
    public class ToolTests : Sandboxed
    {
        [Fact]
        public void RelaunchArguments_CombineComesThrough_TokenizeReadsQuotesAndEscapes()
        {
            // A plain switch, spaces, embedded quotes, an empty string and a trailing backslash:
            // the cases where quoting rules differ.
            var args = new[] { "/elevated", "two words", "say \"hi\"", "", @"C:\some dir\" };
            // Embedded quotes become \", an empty argument becomes "", and the trailing backslash
            // is doubled so that it does not escape the closing quote.
            Assert.Equal(@"/elevated ""two words"" ""say \""hi\"""" """" ""C:\some dir\\""", CommandTokenizer.Combine(args));

            // Round trip: printf takes "%s|" as its format and prints each argument followed by
            // "|". The output matches the joined arguments only if process start split the
            // combined line back into the same arguments.
            var start = new ProcessStartInfo("printf", CommandTokenizer.Combine(new[] { "%s|" }.Concat(args).ToArray()))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
                Assert.Equal(string.Join("|", args) + "|", process.StandardOutput.ReadToEnd());

            // The double spaces check that a run of whitespace separates tokens only once.
            var uninstall = @"""C:\Users\x\AppData\Local\Microsoft\OneDrive\OneDriveSetup.exe""  /uninstall  ""/say \""so\""""";
            Assert.Equal(
                new[] { @"C:\Users\x\AppData\Local\Microsoft\OneDrive\OneDriveSetup.exe", "/uninstall", "/say \"so\"" },
                CommandTokenizer.Tokenize(uninstall.Replace(@"\", @"\\").Replace(@"\\""", @"\""")));
        }

        [Fact]
        public void UpdaterPendingDeletion_AddListsRemoveDropsDeleteAndRename()
        {
            var delete = new PendingFileOperations.PendingFileDeleteOperation("/tmp/Bribelia.StarterPack.Updater.exe");
            var rename = new PendingFileOperations.PendingFileRenameOperation("/tmp/a.exe", "/tmp/b.exe");
            PendingFileOperations.Add(delete);
            PendingFileOperations.Add(rename);

            var listed = PendingFileOperations.Operations.ToArray();
            // Operations reports each path with \??\ put in front of the name as given.
            Assert.Contains(listed, o => o is PendingFileOperations.PendingFileDeleteOperation d && d.Name == @"\??\/tmp/Bribelia.StarterPack.Updater.exe");
            Assert.Contains(listed, o => o is PendingFileOperations.PendingFileRenameOperation r && r.OldName == @"\??\/tmp/a.exe" && r.NewName == @"\??\/tmp/b.exe");

            PendingFileOperations.Remove(delete);
            // With the delete removed, only the rename is left; ToStrings gives its old name, then
            // its new name.
            Assert.Equal(new[] { @"\??\/tmp/a.exe", @"\??\/tmp/b.exe" }, PendingFileOperations.Operations.Single().ToStrings());
            PendingFileOperations.Remove(rename);
            // The list is empty once both are removed, so the test expects no other pending
            // operations on this host.
            Assert.Empty(PendingFileOperations.Operations);
        }

        [Fact]
        public void CrashReport_ToStringAndSave_HoldIdTimeExceptionAndMessageOnlyWhenGiven()
        {
            Exception thrown;
            try { throw new InvalidOperationException("Testfehler"); }
            catch (Exception ex) { thrown = ex; }

            // A fixed timestamp lets the serialised value be compared exactly.
            var report = new CrashReport(thrown) { Timestamp = new DateTime(2024, 3, 3, 14, 5, 9) };
            var xml = new XmlDocument();
            xml.LoadXml(report.ToString());
            Assert.Equal(report.ReportId.ToString(), xml.SelectSingleNode("/CrashReport/ReportId").InnerText);
            // The time part is written with dashes, so 14:05:09 becomes 14-05-09.
            Assert.Equal("2024-03-03T14-05-09", xml.SelectSingleNode("/CrashReport/Timestamp").InnerText);
            // The exception type is written as the short class name.
            Assert.Equal("InvalidOperationException", xml.SelectSingleNode("/CrashReport/Exception/@Type").Value);
            Assert.Equal("Testfehler", xml.SelectSingleNode("/CrashReport/Exception/Property[@Name='Message']/@Value").Value);
            // No Message element is written while ExtraMessage is unset.
            Assert.Null(xml.SelectSingleNode("/CrashReport/Message"));

            xml.LoadXml(new CrashReport(new SocketException(10061)).ToString());
            // Error 10061 must be written under SocketErrorCode by its name, ConnectionRefused.
            Assert.Equal("ConnectionRefused", xml.SelectSingleNode("/CrashReport/Exception/Property[@Name='SocketErrorCode']/@Value").Value);

            report.ExtraMessage = "Beim Klicken";
            var file = Path.Combine(Root, "report.xml");
            // Save writes the same XML, including the message set after construction.
            report.Save(file);
            xml.Load(file);
            Assert.Equal("Beim Klicken", xml.SelectSingleNode("/CrashReport/Message").InnerText);
        }

        [Fact]
        public void CrashDialog_SendInteractive_SendsWithNotesOnSend_NothingOnClose()
        {
            using (var server = new TestServer().Route("/post_report.php", ""))
            {
                var sender = new HttpReportSender(new Uri(server.Url + "/post_report.php"));
                // Runs SendInteractive on its own STA thread because it shows a modal dialog. A
                // timer created on that thread ticks inside the dialog's loop, finds the
                // CrashReportDialog and applies the answer once. The helper returns
                // SendInteractive's result.
                bool Answer(Action<CrashReportDialog> answer, CrashReport report)
                {
                    bool sent = false;
                    var thread = new Thread(() =>
                    {
                        var timer = new System.Windows.Forms.Timer { Interval = 100 };
                        timer.Tick += (s, e) =>
                        {
                            var dialog = System.Windows.Forms.Application.OpenForms.OfType<CrashReportDialog>().FirstOrDefault();
                            if (dialog == null)
                                return;
                            timer.Stop();
                            answer(dialog);
                        };
                        timer.Start();
                        sent = report.SendInteractive(sender);
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    Assert.True(thread.Join(30000));
                    return sent;
                }

                var first = new CrashReport(new Exception("Testfehler"));
                Assert.True(Answer(dialog =>
                {
                    Find<System.Windows.Forms.TextBox>(dialog, "ExtraMessage").Text = "Beim Klicken";
                    Find<System.Windows.Forms.Button>(dialog, "SendReport").PerformClick();
                }, first));
                // Item3 is the posted body, which must carry the typed note as a Message element.
                server.Requests.TryDequeue(out var request);
                Assert.Contains("<Message>Beim Klicken</Message>", request.Item3);

                // Closing the dialog sends nothing and gives false. The queue is empty because the
                // first request was already dequeued.
                Assert.False(Answer(dialog => dialog.Close(), new CrashReport(new Exception("Testfehler"))));
                Assert.Empty(server.Requests);
            }
        }

        [Fact]
        public void HttpReportSender_PostsReport_TrueOn200_FalseOnErrorAndUnknownMethod()
        {
            var report = new CrashReport(new Exception("Testfehler"));
            using (var server = new TestServer().Route("/post_report.php", "").Route("/broken.php", "", 500).Route("/created.php", "", 201))
            {
                // The placeholders in the URL are replaced with the report's id and timestamp.
                Assert.True(new HttpReportSender(new Uri(server.Url + "/post_report.php?id=@REPORT_ID@&ts=@REPORT_TIME@")).SendReport(report));
                server.Requests.TryDequeue(out var request);
                Assert.Equal("POST", request.Item1);
                // In the URL, the timestamp starts with the date as yyyy-MM-dd followed by T.
                Assert.Contains($"id={report.ReportId}&ts={report.Timestamp:yyyy-MM-dd}T", request.Item2);
                Assert.Contains(report.ReportId.ToString(), request.Item3);

                // With GET, the report content goes URL-escaped into the query, so it is unescaped
                // before searching for the id.
                Assert.True(new HttpReportSender(new Uri(server.Url + "/post_report.php?c=@REPORT_CONTENT@"), "GET").SendReport(report));
                server.Requests.TryDequeue(out request);
                Assert.Equal("GET", request.Item1);
                Assert.Contains(report.ReportId.ToString(), Uri.UnescapeDataString(request.Item2));

                // Statuses 500 and 201 both give false, so only 200 counts as sent. The unknown
                // method DELETE and a port with no listener also give false.
                Assert.False(new HttpReportSender(new Uri(server.Url + "/broken.php")).SendReport(report));
                Assert.False(new HttpReportSender(new Uri(server.Url + "/created.php")).SendReport(report));
                Assert.False(new HttpReportSender(new Uri(server.Url + "/post_report.php"), "DELETE").SendReport(report));
                Assert.False(new HttpReportSender(new Uri($"http://127.0.0.1:{FreePort()}/post_report.php")).SendReport(report));
            }
        }

        [Fact]
        public void SmtpReportSender_SubjectNamesReportId_FalseWhenNothingListens()
        {
            var report = new CrashReport(new Exception("Testfehler"));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var received = new StringBuilder();
            var exchange = new Thread(() =>
            {
                // A minimal SMTP server for one connection. It greets with 220, answers DATA with
                // 354, sends 250 after the lone "." that ends the message, answers QUIT with 221
                // and every other command with 250.
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream))
                using (var writer = new StreamWriter(stream) { NewLine = "\r\n", AutoFlush = true })
                {
                    writer.WriteLine("220 test");
                    string line;
                    bool data = false;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (data)
                        {
                            received.AppendLine(line);
                            if (line == ".") { data = false; writer.WriteLine("250 queued"); }
                        }
                        else if (line.StartsWith("DATA")) { data = true; writer.WriteLine("354 go on"); }
                        else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                        else writer.WriteLine("250 ok");
                    }
                }
            });
            exchange.Start();

            Assert.True(new SmtpReportSender("setup@vendor.example", "support@vendor.example", "127.0.0.1", (ushort)port).SendReport(report));
            exchange.Join(10000);
            listener.Stop();
            // The subject must name the report id as "BugReport <id> for".
            Assert.Contains($"BugReport {report.ReportId} for", received.ToString());

            // This overload takes an IPAddress; nothing listens on that port, so it returns false.
            Assert.False(new SmtpReportSender("setup@vendor.example", "support@vendor.example", IPAddress.Loopback, (ushort)FreePort()).SendReport(report));

            // With SSL and no port it asks for STARTTLS on the submission port.
            var submission = new TcpListener(IPAddress.Loopback, 587);
            submission.Start();
            // Port 0 with SSL on: the sender runs on the thread pool while this thread acts as the
            // server.
            var sent = System.Threading.Tasks.Task.Run(() => new SmtpReportSender("setup@vendor.example", "support@vendor.example", "127.0.0.1", 0, true).SendReport(report));
            var accepted = submission.AcceptTcpClientAsync();
            Assert.True(accepted.Wait(10000), "nothing came to port 587");
            using (var reader = new StreamReader(accepted.Result.GetStream()))
            using (var writer = new StreamWriter(accepted.Result.GetStream()) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 test");
                // Reads and ignores the client's first command.
                reader.ReadLine();
                // A multi-line reply: "250-" continues it and "250 " ends it, advertising
                // STARTTLS.
                writer.WriteLine("250-test\r\n250 STARTTLS");
                Assert.Equal("STARTTLS", reader.ReadLine());
                // Refusing TLS makes the send report false.
                writer.WriteLine("454 TLS not available");
                Assert.False(sent.Result);
            }
            submission.Stop();
        }

        [Fact]
        public void Downloads_FileWithProgressAndStop_String_AtomFeed()
        {
            // 3 << 20 gives 3,145,728 characters, more than a single progress step here.
            var big = new string('x', 3 << 20);
            var feed = "<feed xmlns=\"http://www.w3.org/2005/Atom\"><entry><id>1</id><title>v1</title>" +
                "<link rel=\"alternate\" href=\"https://example.org/releases/tag/v1\"/><link/></entry></feed>";
            using (var server = new TestServer().Route("/small.txt", "Hallo\nWelt").Route("/big.bin", big).Route("/releases.atom", feed))
            {
                var file = Path.Combine(Root, "download.txt");
                long last = 0, total = 0;
                // The callback gets bytes done and total length; for "Hallo\nWelt" both end at 10.
                WebDownloader.DownloadFile(new Uri(server.Url + "/small.txt"), file, (done, length) => { last = done; total = length; return true; });
                Assert.Equal("Hallo\nWelt", File.ReadAllText(file));
                Assert.Equal(10, last);
                Assert.Equal(10, total);

                int calls = 0;
                // ++calls is 1 on the first call and never below 0, so the callback stops the
                // download after one report and the file stays shorter than the body.
                WebDownloader.DownloadFile(new Uri(server.Url + "/big.bin"), file, (done, length) => ++calls < 0);
                Assert.Equal(1, calls);
                Assert.True(new FileInfo(file).Length < big.Length);

                // DownloadString ends every line with Environment.NewLine, so "\n" becomes the
                // platform newline and a trailing newline is added.
                Assert.Equal("Hallo" + Environment.NewLine + "Welt" + Environment.NewLine, WebDownloader.DownloadString(new Uri(server.Url + "/small.txt")));

                var entry = AtomFeed.Load(new Uri(server.Url + "/releases.atom")).Entries.Single();
                Assert.Equal("v1", entry.Title);
                Assert.Equal("alternate", entry.Links[0].Rel);
                Assert.Equal("https://example.org/releases/tag/v1", entry.Links[0].Url.ToString());
                // A link without attributes gets an empty Rel and about:blank as its URL.
                Assert.Equal("", entry.Links[1].Rel);
                Assert.Equal("about:blank", entry.Links[1].Url.ToString());
            }
        }

        [Fact]
        public void UpdateHandOff_RuleBehindTheModalPrompt_SetupCarriesUpdaterAndData()
        {
            var setup = typeof(WelcomePage).Assembly;
            // The resource name is the default namespace followed by the file name.
            using (var updater = setup.GetManifestResourceStream("Bribelia.StarterPack.Bribelia.StarterPack.Updater.exe"))
            using (var copy = new MemoryStream())
            {
                updater.CopyTo(copy);
                // Loads the embedded updater from its bytes to read its name; its version must
                // equal the setup's version.
                var name = System.Reflection.Assembly.Load(copy.ToArray()).GetName();
                Assert.Equal("Bribelia.StarterPack.Updater", name.Name);
                Assert.Equal(setup.GetName().Version, name.Version);
            }
            using (var data = new System.IO.Compression.ZipArchive(setup.GetManifestResourceStream("Bribelia.StarterPack.Data.Zip")))
            {
                // Backslashes are turned into slashes so entry names compare the same whatever
                // separator the archive used.
                var names = data.Entries.Select(e => e.FullName.Replace('\\', '/')).ToArray();
                Assert.Contains("RegistryFixes_W10-CU.reg", names);
                Assert.Contains("debloat-appx.lst", names);
                Assert.Contains("firefox/distribution/policies.json", names);
            }
        }

        [Fact]
        public void Glob_WildcardsWithAndWithoutCase_GetFilesAndDirectories()
        {
            // ? matches exactly one character and * any run; the third argument true makes the
            // match ignore case.
            Assert.True(Glob.IsMatch("Setup.exe", "S?t*.exe", false));
            Assert.False(Glob.IsMatch("setup.exe", "S?t*.exe", false));
            Assert.True(Glob.IsMatch("setup.exe", "S?t*.EXE", true));
            Assert.False(Glob.IsMatch("Setup.exe", "Setup.ex?x", true));
            // "Setu?" fails on "Setu" because ? needs one more character.
            Assert.False(Glob.IsMatch("Setu", "Setu?", true));

            var root = Path.Combine(Root, "glob");
            Directory.CreateDirectory(Path.Combine(root, "alpha", "one"));
            Directory.CreateDirectory(Path.Combine(root, "beta"));
            File.WriteAllText(Path.Combine(root, "alpha", "a.txt"), "");
            File.WriteAllText(Path.Combine(root, "alpha", "b.log"), "");
            File.WriteAllText(Path.Combine(root, "beta", "c.txt"), "");

            // Wildcards also work in directory parts: * covers alpha and beta, then *.txt picks
            // a.txt and c.txt but not b.log.
            Assert.Equal(new[] { "a.txt", "c.txt" }, Glob.GetFiles(Path.Combine(root, "*", "*.txt"), false).Select(f => f.Name).OrderBy(n => n));
            // AL* matches alpha only because case is ignored.
            Assert.Equal(new[] { "alpha" }, Glob.GetDirectories(Path.Combine(root, "AL*"), true).Select(d => d.Name));
            Assert.Equal(new[] { "one" }, Glob.GetDirectories(Path.Combine(root, "*", "o?e"), false).Select(d => d.Name));
        }

        [Fact]
        public void RegistryEx_BothCopies_CaseInsensitive_CreateOnlyWhenWriteableAndCreate_UnknownHiveNull()
        {
            Registry.CurrentUser.CreateSubKey(@"Software\Bribelia Test\Inner").SetValue("v", 1);
            // The same checks run against the setup's RegistryEx and the updater's copy, which
            // must behave alike.
            foreach (Func<string, bool, bool, RegistryKey> open in new Func<string, bool, bool, RegistryKey>[] {
                (p, w, c) => RegistryEx.OpenKey(p, RegistryView.Default, w, c),
                (p, w, c) => Updater.RegistryEx.OpenKey(p, RegistryView.Default, w, c) })
            {
                // Hive abbreviations and path segments are matched without regard to case.
                Assert.Equal(1, open(@"HKCU\SOFTWARE\BRIBELIA TEST\inner", false, false).GetValue("v"));
                // Asking to create without write access gives null, and write access without
                // create also gives null for a missing key. Only both together create it, and the
                // full hive name is accepted too.
                Assert.Null(open(@"HKCU\Software\Bribelia Test\Missing", false, true));
                Assert.Null(open(@"HKCU\Software\Bribelia Test\Missing", true, false));
                Assert.NotNull(open(@"HKEY_CURRENT_USER\Software\Bribelia Test\Missing", true, true));
                Assert.NotNull(Registry.CurrentUser.OpenSubKey(@"Software\Bribelia Test\Missing"));
                // Deleting the key lets the second copy's pass start again from a missing key.
                Registry.CurrentUser.DeleteSubKey(@"Software\Bribelia Test\Missing");
                // An unknown hive name gives null.
                Assert.Null(open(@"HKXX\Software", false, false));
            }
        }
    }
}
