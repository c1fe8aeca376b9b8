/*
 * Runs the app as a child bash process through run.sh, on its own data folder and a copy of the
 * portal data file, and lets tests drive it as a user would. Commands go to the process's standard
 * input. Its standard output and error collect in one buffer that WaitFor scans for text, each
 * screen being the output between two "--------" lines. Tap and Type find an item's number on the
 * current screen and send it; SignIn chains them. Portal, StopPortal, Setting and EditPortalData
 * reach past the screen to the portal's services and process, the app's settings file and the
 * portal's data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalvaNia.Tests
{
    /// <summary>
    /// The program started as the README starts it (run.sh: the portal stand-in, then the phone on a
    /// fresh data folder), on a copy of the portal's data file, driven by typed commands. A run given
    /// an earlier run's folder opens the same phone on the same data file.
    /// </summary>
    sealed class PhoneRun : IDisposable
    {
        /// <summary>
        /// Found once per test process by walking up from the test binaries to the folder holding
        /// TalvaNia.sln; run.sh and the portal data template are taken from there.
        /// </summary>
        public static readonly string Root = FindRoot();
        readonly Process _process;
        /// <summary>
        /// Holds every line from both output streams. The lines are appended by event handlers on
        /// other threads, so every read and write locks it.
        /// </summary>
        readonly StringBuilder _output = new StringBuilder();
        /// <summary>
        /// True when this run created its own folder; only then does Dispose delete it.
        /// </summary>
        readonly bool _ownsFolder;
        /// <summary>
        /// The offset in _output where the next WaitFor starts looking. It is set to the start of
        /// the screen last matched, so later waits see that screen and what follows but not earlier
        /// screens.
        /// </summary>
        int _mark;

        public string Folder { get; }
        public string DataFolder { get; }
        public string PortalData { get; }
        public string PortalUrl { get; }

        public PhoneRun(Action<JsonNode> editPortalData = null, string folder = null)
        {
            // A null folder means a fresh temporary folder owned by this run; a folder that is
            // passed in is reused as it is.
            _ownsFolder = folder == null;
            Folder = folder ?? Directory.CreateTempSubdirectory("talvania-phone").FullName;
            DataFolder = Path.Combine(Folder, "phone");
            PortalData = Path.Combine(Folder, "portal-data.json");
            // Copying only when the file is absent keeps the portal data, edits included, from an
            // earlier run on the same folder.
            if (!File.Exists(PortalData))
                File.Copy(Path.Combine(Root, "stubs", "Portal", "portal-data.json"), PortalData);
            // Edits passed to the constructor land before the program starts, so the portal's
            // first answers already reflect them.
            if (editPortalData != null)
                EditPortalData(editPortalData);
            // The port reaches run.sh through TALVANIA_PORT and also forms PortalUrl, which Portal
            // and StopPortal use to reach and find the portal.
            var port = FreePort();
            PortalUrl = $"http://127.0.0.1:{port}/";

            var start = new ProcessStartInfo("bash") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(Root, "run.sh"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(DataFolder);
            start.Environment["TALVANIA_PORT"] = port.ToString();
            start.Environment["TALVANIA_PORTAL_DATA"] = PortalData;
            _process = Process.Start(start);
            // Both handlers are attached before the asynchronous reads begin, so every line has a
            // handler to receive it.
            _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>
        /// Changes the portal's data file; the portal reads it at each request.
        /// </summary>
        public void EditPortalData(Action<JsonNode> edit)
        {
            var data = JsonNode.Parse(File.ReadAllText(PortalData));
            edit(data);
            File.WriteAllText(PortalData, data.ToJsonString());
        }

        /// <summary>
        /// Waits until the phone shows the text after what was waited for last; returns the screen
        /// that shows it.
        /// </summary>
        public string WaitFor(string text, int seconds = 60)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                lock (_output)
                {
                    var all = _output.ToString();
                    // The search starts at _mark and uses ordinal comparison, so only output from
                    // the last matched screen onwards counts.
                    var at = all.IndexOf(text, _mark, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        // The returned screen runs from the nearest "--------" before the match,
                        // or the start of the output, up to the next one after it. If the screen
                        // is still being printed, it runs to the end of the output.
                        _mark = Math.Max(0, all.LastIndexOf("--------", at, StringComparison.Ordinal));
                        var end = all.IndexOf("--------", at, StringComparison.Ordinal);
                        return all.Substring(_mark, (end < 0 ? all.Length : end) - _mark);
                    }
                    // Gives up at the deadline, or as soon as the program has exited, and puts the
                    // output since the mark in the message.
                    if (DateTime.UtcNow > deadline || _process.HasExited)
                        throw new Xunit.Sdk.XunitException($"The phone never showed \"{text}\". It printed:\n{all.Substring(_mark)}");
                }
                // Polls every 50 ms, outside the lock, so the output handlers can keep appending.
                Thread.Sleep(50);
            }
        }

        public void Send(string command)
        {
            // Each command is one line on the program's standard input.
            _process.StandardInput.WriteLine(command);
        }

        /// <summary>
        /// Tap sends the number printed in brackets before the label.
        /// </summary>
        public void Tap(string label) => Send("tap " + Number(label));

        /// <summary>
        /// Type finds the field by its placeholder in parentheses and sends the text after the
        /// field's number.
        /// </summary>
        public void Type(string placeholder, string text) => Send($"type {Number("(" + placeholder + ")")} {text}");

        string Number(string label)
        {
            var screen = WaitFor(label);
            // The number has to be on the same line as the start of the label. The first match on
            // the screen wins, so a label shared by several items picks the first of them.
            return Regex.Match(screen, @"\[(\d+)\] [^\n]*" + Regex.Escape(label)).Groups[1].Value;
        }

        /// <summary>
        /// Starts from the account list and ends with LOG IN tapped; callers wait for whatever
        /// screen follows.
        /// </summary>
        public void SignIn(string usuario, string senha)
        {
            Tap("Entrar com outro usuário");
            Type("seu@exemplo.com", usuario);
            Type("sua senha", senha);
            Tap("(LOG IN)");
        }

        public void Dispose()
        {
            // Closing standard input ends the command stream. The program gets 20 seconds to exit
            // before its whole process tree is killed.
            _process.StandardInput.Close();
            if (!_process.WaitForExit(20000))
                _process.Kill(true);
            if (_ownsFolder)
                Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Gets an unused loopback port from the system by binding to port 0, then releases it for
        /// the portal to take.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Calls one of the portal's web services as the app does, with the session's cookie.
        /// </summary>
        public JsonNode Portal(string page, string funcao, object parametros, string webSession = "")
        {
            // Builds the call the way the app does, with the function name, the parameters, versao
            // 19 and app 1. It is then serialized and sent as a JSON string inside the sJson
            // field.
            var call = new JsonObject { ["funcao"] = funcao, ["parametros"] = JsonValue.Create(parametros), ["versao"] = 19, ["app"] = 1 };
            var request = new HttpRequestMessage(HttpMethod.Post, $"{PortalUrl}zaltetix/{page}.wso/CallWebService/JSON/")
            {
                Content = new StringContent(new JsonObject { ["sJson"] = call.ToJsonString() }.ToJsonString())
            };
            // With the default empty webSession, the cookie carries no session.
            request.Headers.Add("Cookie", "webSession=" + webSession);
            var reply = JsonNode.Parse(new HttpClient().Send(request).Content.ReadAsStringAsync().Result);
            // The reply's json field is itself a JSON string, so it is parsed a second time.
            return JsonNode.Parse((string)reply["json"]);
        }

        /// <summary>
        /// Stops the portal stand-in, as when the phone can't reach the portal.
        /// </summary>
        public void StopPortal()
        {
            // Finds the portal among dotnet processes by its command line in /proc, whose
            // arguments are NUL-separated, matching --urls followed by this run's address. Single
            // throws unless exactly one process matches.
            var portal = Process.GetProcessesByName("dotnet").Single(p => File.ReadAllText($"/proc/{p.Id}/cmdline").Contains("--urls\0" + PortalUrl.TrimEnd('/') + "\0"));
            portal.Kill();
            portal.WaitForExit();
        }

        /// <summary>
        /// A value the app keeps in its settings file.
        /// </summary>
        public string Setting(string key)
        {
            // Settings.xml holds entry elements named by a key attribute; Single throws if the key
            // is missing or repeated.
            return XDocument.Load(Path.Combine(DataFolder, "Settings.xml")).Root.Elements("entry").Single(e => (string)e.Attribute("key") == key).Value;
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up through parent folders until it reaches one that holds the solution file.
            while (!File.Exists(Path.Combine(dir.FullName, "TalvaNia.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
