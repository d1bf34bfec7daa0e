using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace WinRTBase.Common
{
    /// <summary>
    /// Keeps the state the pages of a frame save, one dictionary per page position in the frame's
    /// back stack ("Page-" + depth), as long as the frame lives.
    /// </summary>
    internal static class PageStates
    {
        private static readonly ConditionalWeakTable<Frame, Dictionary<String, Object>> _Frames = new ConditionalWeakTable<Frame, Dictionary<String, Object>>();

        /// <summary>
        /// Called from OnNavigatedTo. A new navigation drops the state kept for this position and
        /// every deeper one, so LoadState gets null; going back or forward gets what SaveState
        /// stored when the page was left.
        /// </summary>
        internal static String Enter(Page page, NavigationEventArgs e, Action<Object, Dictionary<String, Object>> loadState)
        {
            Dictionary<String, Object> frameState = _Frames.GetValue(page.Frame, f => new Dictionary<String, Object>());
            String pageKey = "Page-" + page.Frame.BackStackDepth;

            if (e.NavigationMode == NavigationMode.New)
            {
                int nextPageIndex = page.Frame.BackStackDepth;
                String nextPageKey = pageKey;
                while (frameState.Remove(nextPageKey))
                {
                    nextPageIndex++;
                    nextPageKey = "Page-" + nextPageIndex;
                }

                loadState(e.Parameter, null);
            }
            else
            {
                Object pageState;
                frameState.TryGetValue(pageKey, out pageState);
                loadState(e.Parameter, pageState as Dictionary<String, Object>);
            }

            return pageKey;
        }

        /// <summary>
        /// Called from OnNavigatedFrom: the page fills a fresh dictionary, kept under its key.
        /// </summary>
        internal static void Leave(Page page, String pageKey, Action<Dictionary<String, Object>> saveState)
        {
            Dictionary<String, Object> pageState = new Dictionary<String, Object>();
            saveState(pageState);

            if (page.Frame != null && pageKey != null)
            {
                _Frames.GetValue(page.Frame, f => new Dictionary<String, Object>())[pageKey] = pageState;
            }
        }
    }

    /// <summary>
    /// Page that hands its navigation parameter and kept state to LoadState when it is shown, asks
    /// SaveState for its state when it is left, and has a GoBack handler for its back button.
    /// </summary>
    public class LayoutAwarePage : Page
    {
        private String _PageKey;

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _PageKey = PageStates.Enter(this, e, LoadState);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            PageStates.Leave(this, _PageKey, SaveState);
        }

        /// <summary>
        /// Handler of the page's back button: goes one page back in the frame when it can.
        /// </summary>
        protected virtual void GoBack(object sender, RoutedEventArgs e)
        {
            if (this.Frame != null && this.Frame.CanGoBack)
            {
                this.Frame.GoBack();
            }
        }

        /// <summary>
        /// navigationParameter is what Frame.Navigate was given; pageState is null on a new
        /// navigation and what SaveState stored otherwise.
        /// </summary>
        protected virtual void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
        }

        protected virtual void SaveState(Dictionary<String, Object> pageState)
        {
        }
    }

    /// <summary>
    /// The same as LayoutAwarePage without a back handler, for the pages of a running call, which
    /// leave only when the call ends or through their own button.
    /// </summary>
    public class LayoutAwarePageNoGoBack : Page
    {
        private String _PageKey;

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _PageKey = PageStates.Enter(this, e, LoadState);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            PageStates.Leave(this, _PageKey, SaveState);
        }

        protected virtual void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
        }

        protected virtual void SaveState(Dictionary<String, Object> pageState)
        {
        }
    }
}
