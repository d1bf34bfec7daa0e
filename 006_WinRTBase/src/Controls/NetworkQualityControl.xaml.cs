/*
 * Shows a network quality score as a signal image and a text label. Loaded fills a six-entry image
 * table from numbered app resources, and the Quality setter maps each score to one table entry and
 * a wording.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace WinRTBase.Controls
{
public sealed partial class NetworkQualityControl : UserControl
{
   /// <summary>
   /// Entry 0 serves both "measuring" and unknown scores, and entries 1 to 4 run from best to
   /// worst. The table is filled only in Loaded, so setting Quality before that assigns an empty
   /// (null) entry.
   /// </summary>
   ImageSource[] Qualitylevels = new ImageSource[6];
   /// <summary>
   /// -1 means not yet measured and gets its own case in the setter.
   /// </summary>
   int currentQuality = -1;
   public NetworkQualityControl()
      {
            this.InitializeComponent();

         }

      void UserControl_Loaded(object sender, RoutedEventArgs e)
   {
      // The loop index becomes the file suffix, so entry 3 loads signal.3.png.
      for (int i=0; i<Qualitylevels.Length;i++)
         Qualitylevels[i] = new BitmapImage(new Uri(string.Format("ms-appx:/images/signal/signal.{0}.png", i)));
   }

      public int Quality {
         get { return currentQuality; }
         set {
            int index;
            string quality;

            // The value is stored before it is checked, so the getter also returns out-of-range
            // values such as 11.
            currentQuality = value;

            // Scores run from 0 to 10: 8 gives image 2 and "good", and 4 gives image 4 and "poor".
            switch (value)
            {
               case -1:
                  QualityText.Text = "measuring...";
                  Indicator.Source = Qualitylevels[0];
                  return;
                  
               case 10:
                  index = 1;
                  quality = "excellent";
                  break;

               case 7:
               case 8:
               case 9:
                  index = 2;
                  quality = "good";
                  break;

               case 5:
               case 6:
                  index = 3;
                  quality = "fair";
                  break;

               case 0:
               case 1:
               case 2:
               case 3:
               case 4:
                  index = 4;
                  quality = "poor";
                  break;

               // Any value that is not -1 and not in 0-10, including other negatives, shows
               // "unknown".
               default:
                  QualityText.Text = "unknown";
                  Indicator.Source = Qualitylevels[0];
                  return;


            }

            // The same word appears on both lines: a score of 5 or 6 gives "fair", then "expect
            // fair call quality".
            QualityText.Text = string.Format("{0}\nexpect {1} call quality", quality, quality);
            Indicator.Source = Qualitylevels[index];
         }
      }

      }
      }
