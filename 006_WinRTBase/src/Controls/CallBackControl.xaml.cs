using System;
using System.Linq.Expressions;
using Windows.UI;
using Windows.UI.Text;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media;


using WinRTBase;

namespace WinRTBase.Controls
{
    /// <summary>Small UserControl for displaying active voice calls including status. Call can be terminated by pressing End button</summary>
    public sealed partial class CallBackControl : UserControl
    {
        /// <summary>Delegate for EndCallEventHandler</summary>
        /// <param name="sender">Sending instance</param>
        /// <param name="e">EventArgs</param>
        public delegate void EndCallEventHandler(object sender, EventArgs e);
            /// <summary>Event for notifying all event receivers that the End button was pressed.</summary>
            public event EndCallEventHandler EndCallEvent;

        private string _ANr = "";
        private string _CallStateASide = "idle";
        private string _ChargeInfoASide = "tariff info\nnot\navailable";

        private string _BNr = "";
        private string _CallStateBSide = "idle";
        private string _ChargeInfoBSide = "tariff info\nnot\navailable";

        /// <summary>Constructor</summary>
        public CallBackControl()
        {
            InitializeComponent();
            TheCallBackControl = this;
        }

        /// <summary>
        /// Holds the most recently constructed instance. Each new CallBackControl overwrites it.
        /// </summary>
        public static CallBackControl TheCallBackControl = null;

        /// <summary>
        /// Loaded draws the default texts in case no setter has run yet. Setters also redraw, so
        /// the display always shows the latest values whatever the order.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetCallInfoTextBlockASide();
            SetCallInfoTextBlockBSide();
        }

        /// <summary>Mobile Access number (CsTa User ID); if set, the display is changed accordingly</summary>
        public string ANr
        {
            // This is write-only, and the redraw touches the named TextBlock, so it relies on
            // InitializeComponent having run in the constructor.
            set
            {
                _ANr = value;
                SetCallInfoTextBlockASide();
            }
        }
        /// <summary>A String representing the current call state; if set, the display is changed accordingly</summary>
        public string CallStateASide
        {
            set
            {
                _CallStateASide = value;
                SetCallInfoTextBlockASide();
            }
        }

        /// <summary>Tariff information; if set, the display is changed accordingly.
        ///This is typically sent by the PBX administrator.</summary>
        public string ChargeInfoASide
        {
            set
            {
                _ChargeInfoASide = value;
                SetCallInfoTextBlockASide();
            }
        }

        /// <summary>
        /// The block is cleared and rebuilt from all three A-side fields on every change, so a
        /// setter never appends duplicate runs. For example, state "connected", number "123" and
        /// the default tariff give "A: connected", "123", a blank line, then "tariff info", "not",
        /// "available".
        /// </summary>
        private void SetCallInfoTextBlockASide()
        {
            CallInfoTextBlockASide.Inlines.Clear();

            CallInfoTextBlockASide.Inlines.Add(new Run() { Text = "A", FontWeight = FontWeights.Bold });
            // The newline after the state puts the number, which is in bold, on its own line.
            CallInfoTextBlockASide.Inlines.Add(new Run() { Text = string.Format(": {0}\n", _CallStateASide) });
            CallInfoTextBlockASide.Inlines.Add(new Run() { Text = _ANr, FontWeight = FontWeights.Bold });
            CallInfoTextBlockASide.Inlines.Add(new Run() { Text = string.Format("\n\n{0}", _ChargeInfoASide) });
        }

        /// <summary>Mobile Access number (CsTa User ID); if set, the display is changed accordingly</summary>
        public string BNr
        {
            set
            {
                _BNr = value;
                SetCallInfoTextBlockBSide();
            }
        }
        /// <summary>A String representing the current call state; if set, the display is changed accordingly</summary>
        public string CallStateBSide
        {
            set
            {
                _CallStateBSide = value;
                SetCallInfoTextBlockBSide();
            }
        }

        /// <summary>Tariff information; if set, the display is changed accordingly.
        ///This is typically sent by the PBX administrator.</summary>
        public string ChargeInfoBSide
        {
            set
            {
                _ChargeInfoBSide = value;
                SetCallInfoTextBlockBSide();
            }
        }

        /// <summary>
        /// This mirrors the A side for the B TextBlock, clearing it and then adding the bold "B",
        /// the state, the bold number and the tariff text.
        /// </summary>
        private void SetCallInfoTextBlockBSide()
        {
            CallInfoTextBlockBSide.Inlines.Clear();

            CallInfoTextBlockBSide.Inlines.Add(new Run() { Text = "B", FontWeight = FontWeights.Bold });
            CallInfoTextBlockBSide.Inlines.Add(new Run() { Text = string.Format(": {0}\n",_CallStateBSide) });
            CallInfoTextBlockBSide.Inlines.Add(new Run() { Text = _BNr, FontWeight = FontWeights.Bold });
            CallInfoTextBlockBSide.Inlines.Add(new Run() { Text = string.Format("\n\n{0}", _ChargeInfoBSide) });
        }

        /// <summary>A string that is displayed in a status label; if set, the display is changed accordingly</summary>
        public string Status
        {
            // There is no backing field, so the value read back is exactly what the TextBlock
            // shows.
            get
            {
                return tbStatus.Text;
            }
            set
            {
                tbStatus.Text = value;
            }
        }
        /// <summary>If set, displays the Status message with ErrorText- and Background colors</summary>
        public bool Error
        {
            // This is write-only and changes only the colours, never the status text. The casts
            // require the resources to hold a Color for the text keys and a Brush for the
            // background keys.
            set
            {
                if (value)
                {
                    tbStatus.Foreground = new SolidColorBrush((Color)Application.Current.Resources["CynotorErrorTextColor"]);
                    gStatus.Background = (Brush)Application.Current.Resources["CynotorErrorBackgroundBrush"];
                }
                else
                {
                    // The normal, non-error text colour reuses the button background colour
                    // resource.
                    tbStatus.Foreground = new SolidColorBrush((Color)Application.Current.Resources["CynotorButtonBackgroundColor"]);
                    gStatus.Background = (Brush)Application.Current.Resources["CynotorBackgroundBrush"];
                }
            }
        }

        /// <summary>
        /// If nothing has subscribed, pressing End does nothing, and the control itself does not
        /// end the call.
        /// </summary>
        private void btEndCallBack_Click(object sender, RoutedEventArgs e)
        {
            if (EndCallEvent != null)
                EndCallEvent(this, new EventArgs());
        }

    }
}
