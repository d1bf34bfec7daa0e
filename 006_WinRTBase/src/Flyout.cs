/*
 * Keeps a single shared holder of two settings flyouts, About and Feedback, each built around a
 * new control on first show and reused afterwards, so a control keeps its state between openings;
 * Hide closes whichever of them exist.
 */
using WinRTBase.Code;

namespace WinRTBase
{
    namespace Flyouts
    {
        class Flyout
        {
            #region Private
            private SettingsFlyout _About;
            private SettingsFlyout _Feedback;
            #endregion
            #region Static
            /// <summary>
            /// Created when the type is initialized; Instance only returns it.
            /// </summary>
            private static Flyout _instance = new Flyout();
            internal static Flyout Instance
            {
                get
                {
                    return _instance;
                }
            }
            #endregion
            #region Actions
            public void ShowAbout()
            {
                if (_About == null)
                {
                    _About = new SettingsFlyout(new AboutControl());
                }
                _About.Show();
            }
            public void ShowFeedback()
            {
                // Built only on the first call; later calls show the same FeedbackControl
                // instance.
                if (_Feedback == null)
                {
                    _Feedback = new SettingsFlyout(new FeedbackControl());
                }
                _Feedback.Show();
            }
            public void Hide()
            {
                // The null checks let Hide run before either flyout was ever shown.
                if (_Feedback != null)
                {
                    _Feedback.Hide();
                }
                if (_About != null)
                {
                    _About.Hide();
                }
            }
            #endregion
        }
    }
}
