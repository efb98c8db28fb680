/*
 * Runs a JSON-RPC server over standard output and input that offers derived-column synthesis and
 * telemetry retrieval. Main creates the shared batch logger, registers both methods, starts
 * listening, warms up the generator and then waits until the connection ends. Each completion
 * request wraps the same logger, so events it tracks pile up until a client calls
 * prose/getTelemetry.
 */
using DataWrangler.PROSE.Common;
using DataWrangler.PROSE.Common.Models;
using DataWrangler.PROSE.RpcClient.Logger;
using Microsoft.ProgramSynthesis.Transformation.Formula.Translation.Python;
using StreamJsonRpc;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DataWrangler.PROSE.JsonRpc
{
    class ProsePoc
    {
        /// <summary>
        /// Shared by every request; Main assigns it before StartListening, so no RPC call sees it
        /// unset.
        /// </summary>
        static RpcBatchLogger logger;
        static async Task Main(string[] args)
        {
            var jsonRpc = new StreamJsonRpc.JsonRpc(Console.OpenStandardOutput(), Console.OpenStandardInput());
            logger = new RpcBatchLogger();

            // The explicit Func type fixes the parameter list that incoming arguments are bound
            // to; StreamJsonRpc supplies the trailing CancellationToken itself rather than taking
            // it from the client.
            jsonRpc.AddLocalRpcMethod("prose/derivedColumnCompletions", new Func<WranglerEngine, WranglerEngine[], IDictionary<string, string>, List<DerivedColumnExample>, List<IDictionary<string, object>>, string, string, int, IDictionary<string, string>, CancellationToken, DerivedColumnResult>(DerivedColumnCompletions));
            jsonRpc.AddLocalRpcMethod("prose/getTelemetry", new Func<TelemetryBatch>(GetTelemetry));
            jsonRpc.StartListening();
            // Warm-up runs after listening has started, so requests may arrive while it is still
            // running.
            WarmUp();
            await jsonRpc.Completion;
        }

        public static void WarmUp()
        {
            DerivedColumnGenerator.WarmUp();
        }

        public static TelemetryBatch GetTelemetry()
        {
            return logger.GetBatch();
        }

        public static DerivedColumnResult DerivedColumnCompletions(
            WranglerEngine engine,
            WranglerEngine[] enginesToTranslateTo,
            IDictionary<string, string> schema,
            List<DerivedColumnExample> examples,
            List<IDictionary<string, object>> additionalRows,
            string derivedColumnName,
            string dataFrameName,
            int derivedColumnIndex,
            IDictionary<string, string> localizedStrings,
            CancellationToken cancellationToken
        )
        {
            // Argument order differs from the RPC signature: target engines go after the logger,
            // and the logger and localized strings are wrapped anew for each request.
            return DerivedColumnGenerator.DeriveColumn(
                engine,
                schema,
                examples,
                additionalRows,
                derivedColumnName,
                dataFrameName,
                derivedColumnIndex,
                new PROSELogger(logger),
                enginesToTranslateTo,
                new LocalizedStrings(localizedStrings),
                cancellationToken
            );
        }
    }
}
