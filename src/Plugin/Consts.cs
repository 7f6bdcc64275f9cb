/*
 * Compile-time constants shared by the plugin: the license module id for the entry-point
 * attribute, logging endpoints, and the release and project labels attached to log events.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://00000000000000000000000000000000@sentry.tracker.example/0";
        public const string ElkUrl = "https://crm.logs.example";
        public const string ReleaseVersion = "5.3.5";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "SailPlayPlugin";
    }
}
