using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace eBill.Tests.Support
{
    /// <summary>
    /// stubs/ApiServer (the company's server and the company-lookup gateway) run as a child process
    /// on a free loopback port, its state loaded from its seed; killed on dispose. A test class takes
    /// one with IClassFixture&lt;CompanyServer&gt;; a test needing options starts its own, e.g.
    /// using var server = CompanyServer.With("--MinAppVersion", "99.0").
    /// </summary>
    public sealed class CompanyServer : IDisposable
    {
        readonly Process _process;
        readonly List<string> _log = new List<string>();
        bool _stopped;

        public Uri Url { get; }

        /// <summary>What the server has written: a line per request, "GET /acme/api/v3/account -> 200".</summary>
        public IReadOnlyList<string> Log
        {
            get { lock (_log) return _log.ToList(); }
        }

        public CompanyServer() : this(new string[0]) { }

        /// <summary>A server started with options of ApiServer's command line: --Seed FILE, --MinAppVersion VERSION, --TokenKey TEXT (--urls ADDRESS overrides the free port).</summary>
        public static CompanyServer With(params string[] options) => new CompanyServer(options);

        /// <summary>A server started on stubs/ApiServer/seed.json as change leaves it.</summary>
        public static CompanyServer WithSeed(Action<JObject> change, [CallerFilePath] string here = "")
        {
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "..", "stubs", "ApiServer", "seed.json")));
            change(seed);
            var file = Path.GetTempFileName();
            File.WriteAllText(file, seed.ToString());
            return With("--Seed", file);
        }

        CompanyServer(string[] options)
        {
            // The server's build sits beside this one: stubs/ApiServer/bin/<configuration>/<framework>.
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = bin.Parent.Parent.Parent.Parent.FullName;
            var dll = Path.Combine(root, "stubs", "ApiServer", "bin", bin.Parent.Name, bin.Name, "ApiServer.dll");
            // A build kept apart (EBILL_ARTIFACTS) puts it beside this one: <artifacts>/bin/ApiServer/<configuration>.
            if (!File.Exists(dll))
                dll = Path.Combine(bin.Parent.Parent.FullName, "ApiServer", bin.Name, "ApiServer.dll");

            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetDirectoryName(dll) };
            foreach (var argument in new[] { dll, "--urls", "http://127.0.0.1:0" }.Concat(options))
                start.ArgumentList.Add(argument);
            var listening = new TaskCompletionSource<Uri>(TaskCreationOptions.RunContinuationsAsynchronously);
            _process = new Process { StartInfo = start };
            DataReceivedEventHandler received = (sender, e) =>
            {
                if (e.Data == null)
                    return;
                lock (_log)
                    _log.Add(e.Data);
                var address = Regex.Match(e.Data, @"Now listening on: (\S+)");
                if (address.Success)
                    listening.TrySetResult(new Uri(address.Groups[1].Value));
            };
            _process.OutputDataReceived += received;
            _process.ErrorDataReceived += received;
            _process.Exited += (sender, e) => listening.TrySetException(new InvalidOperationException("ApiServer stopped:\n" + string.Join("\n", Log)));
            _process.EnableRaisingEvents = true;
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            if (!listening.Task.Wait(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                throw new TimeoutException("ApiServer did not start:\n" + string.Join("\n", Log));
            }

            Url = listening.Task.Result;
        }

        /// <summary>Stops the server; a test that stops it early (the server down) may dispose it again.</summary>
        public void Dispose()
        {
            if (_stopped)
                return;
            _stopped = true;
            if (!_process.HasExited)
                _process.Kill(true);
            _process.WaitForExit();
            _process.Dispose();
        }
    }
}
