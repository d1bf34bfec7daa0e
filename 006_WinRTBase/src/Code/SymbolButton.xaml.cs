/*
 * Defines SimpleTile, a Button subclass with the same tile dependency properties as SimpleTileEx
 * except the subtitle text and size. Each property is registered against SimpleTile as owner, so
 * the two classes keep separate property identities and separate default styles.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace WinRTBase.Code
{
    /// <summary>
    /// Child elements written between the XAML tags are assigned to the inherited Button.Content.
    /// </summary>
    [ContentProperty(Name = "Content")]
    public class SimpleTile : Button
    {
        /// <summary>
        /// The margins are string-typed with "0" as default, so they hold margin text, not a
        /// Thickness.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register("TextMargin", typeof(string), typeof(SimpleTile), new PropertyMetadata("0"));
        public static readonly DependencyProperty HorizontalTextAlignmentProperty = DependencyProperty.Register("HorizontalTextAlignment", typeof(HorizontalAlignment), typeof(SimpleTile), new PropertyMetadata(HorizontalAlignment.Center));
        public static readonly DependencyProperty VerticalTextAlignmentProperty = DependencyProperty.Register("VerticalTextAlignment", typeof(VerticalAlignment), typeof(SimpleTile), new PropertyMetadata(VerticalAlignment.Center));
        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.Register("ImageMargin", typeof(string), typeof(SimpleTile), new PropertyMetadata("0"));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SimpleTile), new PropertyMetadata(""));
        /// <summary>
        /// The (double) cast boxes 24 as a double, which the (double) unboxing in the TitleSize
        /// getter requires; a boxed int would throw there.
        /// </summary>
        public static readonly DependencyProperty TitleSizeProperty = DependencyProperty.Register("TitleSize", typeof(double), typeof(SimpleTile), new PropertyMetadata((double)24));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(SimpleTile), new PropertyMetadata(TextWrapping.Wrap));
        /// <summary>
        /// Null metadata gives both image sources a null default, so no image is set until one is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(SimpleTile), null);
        public static readonly DependencyProperty InvertedImageSourceProperty = DependencyProperty.Register("InvertedImageSource", typeof(ImageSource), typeof(SimpleTile), null);
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register("ImageStretch", typeof(Stretch), typeof(SimpleTile), new PropertyMetadata(Stretch.None));
        /// <summary>
        /// Collapsed by default, so the bottom line is hidden and takes no space.
        /// </summary>
        public static readonly DependencyProperty BottomLineVisibilityProperty = DependencyProperty.Register("BottomLineVisibility", typeof(Visibility), typeof(SimpleTile), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Has no logic beyond choosing its style, so all layout comes from the template that style
        /// supplies.
        /// </summary>
        public SimpleTile()
        {
            // Points the implicit style lookup at SimpleTile, so it does not take Button's
            // template or SimpleTileEx's.
            DefaultStyleKey = typeof(SimpleTile);
        }

        /// <summary>
        /// The wrappers below only forward to GetValue and SetValue. Bindings and styles set the
        /// dependency properties directly, so code added here would not run for them.
        /// </summary>
        public string TextMargin
        {
            get { return (string)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        public HorizontalAlignment HorizontalTextAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public VerticalAlignment VerticalTextAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        public string ImageMargin
        {
            get { return (string)GetValue(ImageMarginProperty); }
            set { SetValue(ImageMarginProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public double TitleSize
        {
            get { return (double)GetValue(TitleSizeProperty); }
            set { SetValue(TitleSizeProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public ImageSource InvertedImageSource
        {
            get { return (ImageSource)GetValue(InvertedImageSourceProperty); }
            set { SetValue(InvertedImageSourceProperty, value); }
        }

        public Stretch ImageStretch
        {
            get { return (Stretch)GetValue(ImageStretchProperty); }
            set { SetValue(ImageStretchProperty, value); }
        }

        public Visibility BottomLineVisibility
        {
            get { return (Visibility)GetValue(BottomLineVisibilityProperty); }
            set { SetValue(BottomLineVisibilityProperty, value); }
        }
    }
}
