// Заглушка UI-библиотеки Awesome.Iiko.ViewSession: хранит лишь, открыта ли сессия.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static bool IsOpen { get; private set; }

        public static void Initialize()
        {
            IsOpen = true;
        }

        public static void Shutdown()
        {
            IsOpen = false;
        }
    }
}
