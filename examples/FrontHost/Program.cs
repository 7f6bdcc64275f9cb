// Заглушка iikoFront: касса запускает плагин только при выданной лицензии на его модуль.
// Сервера лицензий здесь нет, поэтому лицензия всегда не выдана и EntryPoint не создается.
using System;
using System.Reflection;
using Plugin;
using Resto.Front.Api.Attributes;

namespace FrontHost
{
    internal static class Program
    {
        private static void Main()
        {
            // GetCustomAttribute returns null when the attribute is absent, so EntryPoint must
            // keep it or this line throws.
            var moduleId = typeof(EntryPoint).GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId;

            Console.WriteLine($"License module {moduleId} is not licensed: plugin {Consts.PluginName} is not started.");
        }
    }
}
