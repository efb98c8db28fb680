/*
 * Runs the RpcClient as a child process and talks JSON-RPC with it, either as an xUnit class
 * fixture or as a process that one test starts itself. Derive and GetTelemetry send requests over
 * the connection the constructor makes. Dispose closes that connection and kills the process only
 * when it has not exited within ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace DataWrangler.PROSE.RpcClient.Tests
{
    // The built PROSE.RpcClient, started as its host starts it, and a JSON-RPC client on its stdin/stdout.
    public sealed class RpcClientProcess : IDisposable
    {
        private readonly Process process;

        public RpcClientProcess()
        {
            // The dll is looked for next to the test assembly, so the build must place it there;
            // stderr is not redirected.
            process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PROSE.RpcClient.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            // Attach takes the sending stream first: requests go to the program's stdin and
            // answers come from its stdout.
            Rpc = StreamJsonRpc.JsonRpc.Attach(process.StandardInput.BaseStream, process.StandardOutput.BaseStream);
        }

        public StreamJsonRpc.JsonRpc Rpc { get; }

        public Task<JObject> Derive(string engine, object examples, object additionalRows = null, string[] enginesToTranslateTo = null, IDictionary<string, string> localizedStrings = null)
        {
            // A JObject keeps the null parameters that the host sends.
            return Rpc.InvokeWithParameterObjectAsync<JObject>("prose/derivedColumnCompletions", JObject.FromObject(new
            {
                engine,
                enginesToTranslateTo,
                schema = new Dictionary<string, string>(),
                examples,
                additionalRows = additionalRows ?? new object[0],
                derivedColumnName = "full",
                dataFrameName = "people",
                derivedColumnIndex = 2,
                localizedStrings,
            }));
        }

        public Task<JObject> GetTelemetry()
        {
            return Rpc.InvokeAsync<JObject>("prose/getTelemetry");
        }

        // Closes the program's stdin and tells whether it then exits.
        public bool ExitsWhenItsStdinCloses()
        {
            Rpc.Dispose();
            // Waits at most ten seconds; Dispose calls this again after a test has, and a process
            // that has already exited gives true at once.
            return process.WaitForExit(10000);
        }

        public void Dispose()
        {
            if (!ExitsWhenItsStdinCloses())
            {
                process.Kill();
            }
        }
    }
}
