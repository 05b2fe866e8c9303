/*
 * Shared test scaffolding for the suite. The base class's static constructor moves the registry
 * and HOME into a temporary folder for this run and fixes the OS version before any derived test
 * runs. Its helpers host a WinForms form on its own STA thread, pump the message loop while
 * waiting, find named controls and pick an unused loopback port. TestServer uses that port helper
 * to start an HttpListener, whose background thread answers from a route table and queues every
 * request for later assertions. The assembly attribute turns off parallel execution, because tests
 * share environment variables, the registry and the static OS setting.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Bribelia.StarterPack;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bribelia.StarterPack.Tests
{
    /// <summary>
    /// Keeps the registry and the home folder apart from the machine's own before any test touches
    /// them, and sets the setup up for Windows 10 as the OS selector would.
    /// </summary>
    public abstract class Sandboxed
    {
        /// <summary>
        /// A new GUID for each run keeps sandboxes of separate test runs from sharing files or
        /// registry data.
        /// </summary>
        protected static readonly string Root = Path.Combine(Path.GetTempPath(), "bribelia-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs before the first test instance is built, so every test sees the redirected registry
        /// and home folder.
        /// </summary>
        static Sandboxed()
        {
            Directory.CreateDirectory(Path.Combine(Root, "home"));
            // Mono's registry emulation reads this variable, so registry writes in the tests land
            // under Root instead of the user's own registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Root, "home"));
            // Fixes the OS so wizard pages take the Windows 10 path without asking; the OS
            // selector test changes it and restores it afterwards.
            OSInformation.Version = OSVersion.Windows10;
        }

        /// <summary>
        /// Builds a form on a new STA thread, calls shown once it is up and runs its message loop
        /// until the form closes.
        /// </summary>
        protected static void RunForm(Func<Form> build, Action<Form> shown)
        {
            // Written on the UI thread and read only after Join, which orders the two accesses. A
            // failure from shown is kept over a later one from Application.Run.
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var form = build();
                    form.Shown += (s, e) =>
                    {
                        // A failure in the callback is stored and the form is closed, so
                        // Application.Run returns and the thread ends instead of running into the
                        // timeout.
                        try { shown(form); }
                        catch (Exception ex) { error = ex; form.Close(); }
                    };
                    Application.Run(form);
                }
                catch (Exception ex) { error = error ?? ex; }
            });
            // WinForms needs a single-threaded apartment for its controls and dialogs.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waits at most 60000 ms; a form that never closes fails the test while its thread is
            // left running.
            Assert.True(thread.Join(60000), "the form did not close in time");
            if (error != null)
                throw new Exception("failed on the form's thread", error);
        }

        /// <summary>
        /// Keeps the message loop going until the condition holds.
        /// </summary>
        protected static void WaitFor(Func<bool> condition, int timeout = 20000)
        {
            // With the default 20000 ms, the loop polls every 10 ms for up to twenty seconds of
            // wall-clock time.
            var until = DateTime.Now.AddMilliseconds(timeout);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "timed out");
                // Pumping messages lets timers, Shown handlers and other queued work on this
                // thread run while the caller waits on that same thread.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants. Single throws when the name matches no control or more
            // than one, so a renamed or duplicated control fails loudly.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Port 0 lets the OS choose a free port. The listener is stopped before returning, so the
        /// port is only likely to be free when used, and tests also use it as a port where nothing
        /// listens.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// An HTTP server on 127.0.0.1 that answers the routes it is given and records each request.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Keyed by absolute path without the query; each value is the status code and the response
        /// body bytes. It is concurrent because tests add routes while the serving thread reads
        /// them.
        /// </summary>
        public readonly ConcurrentDictionary<string, Tuple<int, byte[]>> Routes = new ConcurrentDictionary<string, Tuple<int, byte[]>>();
        /// <summary>
        /// Each entry holds the HTTP method, the raw URL including its query, and the body as text,
        /// in arrival order.
        /// </summary>
        public readonly ConcurrentQueue<Tuple<string, string, string>> Requests = new ConcurrentQueue<Tuple<string, string, string>>();
        public string Url { get; }

        public TestServer()
        {
            Url = $"http://127.0.0.1:{Sandboxed.FreePort()}";
            // HttpListener accepts a prefix only when it ends with a slash.
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public TestServer Route(string path, string body, int status = 200)
        {
            // Replaces any earlier route for the same path; returning this lets calls be chained.
            Routes[path] = Tuple.Create(status, Encoding.UTF8.GetBytes(body));
            return this;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Dispose closes the listener, which makes GetContext throw; that exception ends
                // the loop.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                string body;
                // The body is read before the route lookup, so requests to unrouted paths are
                // recorded too.
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                Requests.Enqueue(Tuple.Create(context.Request.HttpMethod, context.Request.RawUrl, body));

                // The lookup uses only the path, so "/post_report.php?id=..." still matches
                // "/post_report.php". An unknown path leaves route null, which is answered with
                // 404 and an empty body.
                Routes.TryGetValue(context.Request.Url.AbsolutePath, out var route);
                context.Response.StatusCode = route?.Item1 ?? 404;
                var data = route?.Item2 ?? new byte[0];
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
