/*
 * Receives the activation arguments when the frame navigates here and stores them. Once the page
 * has loaded, it forwards to StartPage with the same arguments. This relies on OnNavigatedTo
 * running before Page_Loaded, so the fields are already set when the forward happens.
 */
using Cynotor.Vccb;
using WinRTBase.Code;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using System.Linq.Expressions;

namespace WinRTBase.Pages
{
	public sealed partial class SplashPage : Page
	{
        private LaunchActivatedEventArgs _LaunchArgs = null;
        private ProtocolActivatedEventArgs _ProtocolArgs = null;
        
        #region Navigation

        /// <summary>
        /// Wird aufgerufen, wenn diese Seite in einem Rahmen angezeigt werden soll.
        /// </summary>
        /// <param name="e">Ereignisdaten, die beschreiben, wie diese Seite erreicht wurde.
        /// Dieser Parameter wird normalerweise zum Konfigurieren der Seite verwendet.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Launch arguments take precedence; protocol arguments are only looked for when the
            // parameter is not a launch activation.
            _LaunchArgs = e.Parameter as LaunchActivatedEventArgs;
            if (_LaunchArgs == null)
            {
                var Args = (e.Parameter as IActivatedEventArgs);
                // Any other activation kind, or a missing parameter, leaves both fields null.
                if (Args != null && Args.Kind == ActivationKind.Protocol)
                {
                    _ProtocolArgs = Args as ProtocolActivatedEventArgs;
                }
            }
        }

        #endregion

        public SplashPage()
		{
			this.InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // At most one field is non-null, so exactly one branch navigates; when neither is set,
            // StartPage gets no parameter.
            if(_LaunchArgs != null)
            {
                Frame.Navigate(typeof(StartPage), _LaunchArgs);
            }
            else if(_ProtocolArgs != null)
            {
                Frame.Navigate(typeof(StartPage), _ProtocolArgs);
            }
            else
            {
                Frame.Navigate(typeof(StartPage));
            }
        }
    }
}
