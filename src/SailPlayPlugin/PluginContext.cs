using Resto.Front.Api;

namespace SailPlayPlugin
{
    /// <summary>
    /// Контекст SailPlay плагина.
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Сервис операций iikoFront.
        /// </summary>
        public static IOperationService Operations { get; private set; }

        /// <summary>
        /// Copies the host value once; later changes to the host's Operations are not seen until
        /// called again.
        /// </summary>
        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
        }
    }
}
