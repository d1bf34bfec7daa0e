/*
 * Runs actions on the UI thread. Initialize must first run on that thread to capture its
 * dispatcher. After that, ExecuteAsync runs the action inline when already on the UI thread and
 * otherwise queues it at normal priority without waiting.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.UI.Xaml;

namespace WinRTBase.Code
{
    public static class UIDispatcher
    {
        public static CoreDispatcher dispatcher;

        public static void Initialize()
        {
            dispatcher = Window.Current.Dispatcher;
        }

        public static void ExecuteAsync(Action action)
        {
            InnerExecute(action);
        }

        public async static Task InnerExecute(Action action)
        {
            if (dispatcher.HasThreadAccess)
                action();
            else
                await dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => action());
        }
    }
}
