using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using Cynotor.Ng.Misc;

namespace WinRTBase.Controls
{
    /// <summary>
    /// Picks a country from the number plan's list and gives its international prefix ("+" and
    /// the country code). The iso code is the numeric value of NumberPlan.ECountry.
    /// </summary>
    public sealed partial class CountryPrefixControl : UserControl
    {
        public class Country
        {
            public string Name { get; set; }
            public int IsoCode { get; set; }
            public string Prefix { get; set; }
        }

        /// <summary>
        /// Raised when the user or a setter changes the selected country.
        /// </summary>
        public event RoutedEventHandler SelectionChanged;

        private static List<Country> _Countries = null;

        public CountryPrefixControl()
        {
            this.InitializeComponent();
            cbCountries.ItemsSource = Countries;
        }

        /// <summary>
        /// Every real country of the number plan (not the special networks, which have negative
        /// values) that has a country code, sorted by name.
        /// </summary>
        public static List<Country> Countries
        {
            get
            {
                if (_Countries == null)
                {
                    List<Country> countries = new List<Country>();
                    foreach (NumberPlan.ECountry country in Enum.GetValues(typeof(NumberPlan.ECountry)))
                    {
                        if ((int)country < 0)
                        {
                            continue;
                        }

                        string idp = null, ndp = null, cc = null;
                        NumberPlan.GetIDP_NDP_CC(country, ref idp, ref ndp, ref cc);
                        if (String.IsNullOrEmpty(cc))
                        {
                            continue;
                        }

                        countries.Add(new Country() { Name = CountryName(country), IsoCode = (int)country, Prefix = "+" + cc });
                    }
                    _Countries = countries.OrderBy(c => c.Name).ToList();
                }
                return _Countries;
            }
        }

        /// <summary>
        /// The enum name without its "c" and with spaces between the words: cUnitedKingdom gives
        /// "United Kingdom".
        /// </summary>
        public static string CountryName(NumberPlan.ECountry country)
        {
            string name = country.ToString();
            if (name.Length > 1 && name[0] == 'c' && Char.IsUpper(name[1]))
            {
                name = name.Substring(1);
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && Char.IsUpper(name[i]) && Char.IsLower(name[i - 1]))
                {
                    sb.Append(' ');
                }
                sb.Append(name[i]);
            }
            return sb.ToString();
        }

        private Country Selected
        {
            get { return cbCountries.SelectedItem as Country; }
        }

        /// <summary>
        /// The selected country's NumberPlan.ECountry value, 0 when none is selected. Setting a
        /// value no country has clears the selection.
        /// </summary>
        public int SelectedIsoCode
        {
            get { return Selected == null ? 0 : Selected.IsoCode; }
            set { cbCountries.SelectedItem = Countries.FirstOrDefault(c => c.IsoCode == value); }
        }

        public string SelectedCountry
        {
            get { return Selected == null ? "" : Selected.Name; }
            set { cbCountries.SelectedItem = Countries.FirstOrDefault(c => c.Name == value); }
        }

        public string SelectedPrefix
        {
            get { return Selected == null ? "" : Selected.Prefix; }
            set { cbCountries.SelectedItem = Countries.FirstOrDefault(c => c.Prefix == value); }
        }

        private void cbCountries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }
    }
}
