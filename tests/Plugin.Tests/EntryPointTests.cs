/*
 * Checks EntryPoint start and stop, and the iikoFront log sink, with the test class itself
 * implementing the iikoFront log, operation service, terminal and restaurant. The constructor
 * installs the instance into Resto.Front.Api.PluginContext, so the plugin's iikoFront log lines
 * land in lines, and each test starts with an empty list. Sentry and ViewSession keep static
 * state, which the tests read after start and stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Тесты делают часть iikoFront (журнал, касса, ресторан), как после выдачи лицензии.
    /// Они делят статическое состояние, поэтому собраны в одном классе и идут по очереди.
    /// </summary>
    public class EntryPointTests : ILog, IOperationService, ITerminal, IRestaurant
    {
        /// <summary>
        /// Records each ILog call as a level prefix plus the message, and the exception overload
        /// appends " | " and the exception's type name.
        /// </summary>
        private readonly List<string> lines = new List<string>();

        public EntryPointTests()
        {
            Resto.Front.Api.PluginContext.Log = this;
            Resto.Front.Api.PluginContext.Operations = this;
        }

        public Guid Id => Guid.Empty;
        public string Name => "Касса 1";
        /// <summary>
        /// Both interfaces declare Name, so this explicit implementation gives the restaurant its
        /// own name while the terminal keeps "Касса 1".
        /// </summary>
        string IRestaurant.Name => "Ресторан";
        public string DepartmentCode => "42";
        public ITerminal GetHostTerminal() => this;
        public IRestaurant GetHostRestaurant() => this;
        void ILog.Info(string message) => lines.Add("Info: " + message);
        void ILog.Warn(string message) => lines.Add("Warn: " + message);
        void ILog.Error(string message) => lines.Add("Error: " + message);
        void ILog.Error(string message, Exception exception) =>
            lines.Add("Error: " + message + " | " + exception.GetType().Name);

        [Fact]
        public void StartRunsSailPlayAndReportsStartToSentry()
        {
            using (new EntryPoint())
            {
                // Serilog renders string properties in quotes, so the logged values appear quoted.
                Assert.Contains("Info: SailPlay \"iiko-sailplay\" \"5.3.5\" (\"dev\") started on terminal \"Касса 1\"", lines);
                Assert.Contains($"Warn: Start project:\"{Consts.ProjectName}\", version:\"{Consts.ReleaseVersion}\", env:\"{Consts.ReleaseType}\"", lines);
                Assert.True(SentrySdk.IsEnabled);
                Assert.NotEqual(SentryId.Empty, SentrySdk.LastEventId);
                Assert.True(ViewSession.IsOpen);
            }
        }

        [Fact]
        public void StartFailureIsWrittenToIikoLog()
        {
            // Without an operation service the start fails with a NullReferenceException, and
            // Single requires that failure to be the only line written.
            Resto.Front.Api.PluginContext.Operations = null;

            new EntryPoint();

            Assert.EndsWith(" | NullReferenceException", lines.Single());
        }

        [Fact]
        public void StopStopsSailPlayThenUnsubscribesAndWritesPluginStoppedLast()
        {
            new EntryPoint().Dispose();

            var stopped = lines.IndexOf("Info: SailPlay stopped");
            Assert.True(stopped >= 0);
            Assert.Equal("Info: SailPlay unsubscribed from terminal \"Касса 1\"", lines[stopped + 1]);
            Assert.Equal("Info: Plugin stopped.", lines.Last());
            Assert.False(SentrySdk.IsEnabled);
            Assert.False(ViewSession.IsOpen);
        }

        [Fact]
        public void IikoSinkWritesEachLevelToIikoLog()
        {
            // Lines must match in call order: Error with an exception keeps the type suffix,
            // Information becomes Info, Warning becomes Warn, and the number 7 renders unquoted.
            using (var logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger())
            {
                logger.Error(new InvalidOperationException(), "failed {Code}", 7);
                logger.Error("plain");
                logger.Information("info");
                logger.Warning("warn");
            }

            Assert.Equal(new[] { "Error: failed 7 | InvalidOperationException", "Error: plain", "Info: info", "Warn: warn" }, lines);
        }
    }
}
