/*
 * Starts SailPlay on the host terminal. Run reads the terminal from PluginContext.Operations, logs
 * the start through Serilog and pushes a subscription onto the caller's stack, and disposing that
 * subscription logs the unsubscription. PluginContext.Initialize has to run first, because until
 * then Operations is null and Run throws.
 */
using System;
using System.Collections.Generic;
using Serilog;

namespace SailPlayPlugin
{
    /// <summary>
    /// SailPlay плагин.
    /// </summary>
    public static class Plugin
    {
        /// <summary>
        /// Запускает SailPlay на кассе и добавляет его подписку в <paramref name="subscriptions"/>.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType,
            string releaseVersion)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();

            Log.Information("SailPlay {ProjectName} {ReleaseVersion} ({ReleaseType}) started on terminal {TerminalName}",
                projectName, releaseVersion, releaseType, terminal.Name);

            // The caller owns the stack, and nothing here disposes the subscription, so the
            // unsubscription is logged only when the caller disposes it.
            subscriptions.Push(new TerminalSubscription(terminal.Name));
        }

        public static void Stop()
        {
            Log.Information("SailPlay stopped");
        }

        private sealed class TerminalSubscription : IDisposable
        {
            private readonly string terminalName;

            public TerminalSubscription(string terminalName)
            {
                this.terminalName = terminalName;
            }

            public void Dispose()
            {
                Log.Information("SailPlay unsubscribed from terminal {TerminalName}", terminalName);
            }
        }
    }
}
