/*
 * A form control for entering a new caller number. The user picks a country, whose dialing prefix
 * fills tbPrefix, types the rest of the number and chooses a number type from a combo box. On
 * load, the country picker is set from the account's country. PhoneNr and PhoneNrType read the
 * entries back as one string and an enum.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Cynotor.Vccb;
using Cynotor.Vccb.Account.Profile;
using Cynotor.Ng.LogTrace;

namespace WinRTBase.Controls
{
    public sealed partial class NewCallerIdControl : UserControl
    {
        public NewCallerIdControl()
        {
            this.InitializeComponent();
            // Set right after InitializeComponent, because the combo box items come from the XAML.
            cbPhoneNrType.SelectedIndex = 0;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry())
                {
                    // eCountry is converted to its number, which the country picker takes as its
                    // selected ISO code.
                    CountryPrefixControl.SelectedIsoCode = Convert.ToInt32(vccb.account.eCountry);
                }
            }
        }

        public string PhoneNr
        {
            // Plain concatenation with no separator: prefix "+44" and number "1234" give
            // "+441234".
            get{ return tbPrefix.Text + tbPhoneNr.Text; }
        }

        public PhoneNrInfo.EPhoneNrType PhoneNrType
        {
            get
            {
                // The list starts on its first item, so there is always a selection; an item
                // whose text is not listed falls to the default enum value.
                ComboBoxItem cbi = cbPhoneNrType.SelectedItem as ComboBoxItem;
                // The match is on the displayed text, so renaming an item in the XAML changes
                // which type it maps to.
                switch (cbi.Content.ToString())
                {
                    case "Home":
                        return PhoneNrInfo.EPhoneNrType.Home;
                    case "Office":
                        return PhoneNrInfo.EPhoneNrType.Office;
                    case "Mobile":
                        return PhoneNrInfo.EPhoneNrType.Mobile;
                    case "Voip":
                        return PhoneNrInfo.EPhoneNrType.Voip;
                    case "Fax":
                        return PhoneNrInfo.EPhoneNrType.Fax;
                    default:
                        return default(PhoneNrInfo.EPhoneNrType);
                }
            }
        }

        private void CountryPrefixControl_SelectionChanged(object sender, RoutedEventArgs e)
        {
            tbPrefix.Text = CountryPrefixControl.SelectedPrefix;
            // Moves focus to the number field, so the user can type straight after picking a
            // country.
            tbPhoneNr.Focus(FocusState.Programmatic);
        }
    }
}
