/*
 * Shows a fixed-width pane in a light-dismiss popup that slides in from the right edge and fills
 * the window's height. Show sizes and places the pane from the current window bounds on each call,
 * and Hide closes the popup.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media.Animation;

namespace WinRTBase.Code
{
    public class SettingsFlyout
    {
        private Popup _popup;

        public FrameworkElement TaskPane { get; private set; }

        public SettingsFlyout(FrameworkElement taskPane)
        {
            // The width must be fixed before construction because Show subtracts it from the
            // window width to place the popup, and NaN would make that position NaN.
            if (Double.IsNaN(taskPane.Width))
            {
                throw new ArgumentException("TaskPane width must be set");
            }

            TaskPane = taskPane;
            _popup = new Popup { IsLightDismissEnabled = true, ChildTransitions = new TransitionCollection() };
            _popup.Child = taskPane;
            _popup.ChildTransitions.Add(new PaneThemeTransition() { Edge = EdgeTransitionLocation.Right });
        }

        public void Show()
        {
            TaskPane.Height = Window.Current.Bounds.Height;
            _popup.SetValue(Canvas.LeftProperty, Window.Current.Bounds.Width - TaskPane.Width);
            _popup.IsOpen = true;
        }

        public void Hide()
        {
            _popup.IsOpen = false;
        }
    }
}
