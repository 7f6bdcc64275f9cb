/*
 * Starts and stops the plugin inside iikoFront. The constructor configures the global Serilog
 * logger first, then initializes the plugin context and the view session, then starts the SailPlay
 * plugin with a shared subscription stack. A startup exception is written to the host log and
 * swallowed, so the host still receives an instance. Dispose undoes this in reverse: it stops the
 * plugin, disposes the subscriptions, shuts down the view session and flushes the logger. A
 * failure in one shutdown step does not stop the steps after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using PluginContext = Resto.Front.Api.PluginContext;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using SailPlayPlugin;
using Sentry;
using Sentry.Serilog;
using Serilog;
using Serilog.Events;

namespace Plugin
{
    /// <summary>
    /// Точка входа в плагин для iikoFront.
    /// </summary>
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Стэк подписок плагина
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        /// <summary>
        /// Создает экземпляр объекта типа <see cref="EntryPoint"/>.
        /// </summary>
        public EntryPoint()
        {
            // Created before the try block, so Dispose can still drain it when startup fails
            // partway.
            subscriptions = new Stack<IDisposable>();

            try
            {
                // Runs first so that the Log calls made by later steps reach the configured sinks;
                // if it throws, none of the later steps run.
                InitializeComponents();

                ViewSession.Initialize();

                // Receives the subscription stack that Dispose later empties.
                SailPlayPlugin.Plugin.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);

                // Logged at Warning so it passes the Sentry MinimumEventLevel and is sent as a
                // Sentry event, and IikoSink writes it to the host log as Warn.
                Log
                    .Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                        Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType);
            }
            catch (Exception e)
            {
                // Writes to the host log directly, because Serilog may not be configured when the
                // failure happens.
                PluginContext.Log.Error(e.Message, e);
            }
        }
        
        private void InitializeComponents()
        {
            InitializeLogger();
            
            SailPlayPlugin.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Replaces the static logger for the whole process; the enrichers add these four
            // properties to each event.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100; //количество последних записей в логах перед ошибкой
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    // With these two levels, an Information event is kept only as a breadcrumb,
                    // while a Warning or Error event is sent to Sentry together with up to 100
                    // earlier breadcrumbs.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);

                    // Queries host operations while the logger is being built, so an error here
                    // stops the startup sequence at InitializeLogger.
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Adds terminal and restaurant identity as Sentry tags, so events from different cash
        /// desks can be told apart.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        /// <summary>
        /// Освобождает ресурсы, занятые плагином.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Stopped before the subscriptions are disposed, so the plugin is shut down while
                // its subscriptions are still in place.
                SailPlayPlugin.Plugin.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
                // После закрытия кассы плагин фронта начинает вызывать метод Dispose.
                // При работе с COM-объектом типа StopListService (который использует SailPlay плагин)
                // возникает ошибка, которую здесь обрабатываем и игнорируем.
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Pops in last-in-first-out order, so subscriptions are disposed in the reverse of the
            // order they were pushed; a failing item is logged and the loop goes on.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                    // После закрытия кассы плагин фронта начинает вызывать метод Dispose.
                    // При работе с COM-объектом типа StopListService (который использует SailPlay плагин)
                    // возникает ошибка, которую здесь обрабатываем и игнорируем.
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }
            
            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushes buffered events before shutdown; the final message goes straight to the host
            // log because Serilog is closed by now.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
