/*
 * Defines a Button subclass whose look comes from a default style keyed to its own type. It adds
 * dependency properties for a tile: a title and subtitle with font sizes, text and image margins,
 * text alignments, wrapping, two image sources, image stretch and a bottom line's visibility. The
 * class reads none of these values itself; they matter only where the control's template uses
 * them.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace WinRTBase.Code
{
    /// <summary>
    /// ContentProperty names Content, so child elements written between the XAML tags go to the
    /// inherited Button.Content.
    /// </summary>
    [ContentProperty(Name = "Content")]
    public class SimpleTileEx : Button
    {
        /// <summary>
        /// TextMargin and ImageMargin are typed as string, not Thickness, with the text "0" as
        /// default, so they hold margin text rather than a Thickness value.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register("TextMargin", typeof(string), typeof(SimpleTileEx), new PropertyMetadata("0"));
        public static readonly DependencyProperty HorizontalTextAlignmentProperty = DependencyProperty.Register("HorizontalTextAlignment", typeof(HorizontalAlignment), typeof(SimpleTileEx), new PropertyMetadata(HorizontalAlignment.Center));
        public static readonly DependencyProperty VerticalTextAlignmentProperty = DependencyProperty.Register("VerticalTextAlignment", typeof(VerticalAlignment), typeof(SimpleTileEx), new PropertyMetadata(VerticalAlignment.Center));
        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.Register("ImageMargin", typeof(string), typeof(SimpleTileEx), new PropertyMetadata("0"));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SimpleTileEx), new PropertyMetadata(""));
        /// <summary>
        /// The (double) casts make the boxed defaults 24 and 12 match the registered double type.
        /// The (double) unboxing in TitleSize and SubTitleSize needs this, because a boxed int
        /// cannot be unboxed as double.
        /// </summary>
        public static readonly DependencyProperty TitleSizeProperty = DependencyProperty.Register("TitleSize", typeof(double), typeof(SimpleTileEx), new PropertyMetadata((double)24));
        public static readonly DependencyProperty SubTitleProperty = DependencyProperty.Register("SubTitle", typeof(string), typeof(SimpleTileEx), new PropertyMetadata(""));
        public static readonly DependencyProperty SubTitleSizeProperty = DependencyProperty.Register("SubTitleSize", typeof(double), typeof(SimpleTileEx), new PropertyMetadata((double)12));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(SimpleTileEx), new PropertyMetadata(TextWrapping.Wrap));
        /// <summary>
        /// Both image sources are registered with null metadata, so their default is null and the
        /// tile starts with no image.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(SimpleTileEx), null);
        public static readonly DependencyProperty InvertedImageSourceProperty = DependencyProperty.Register("InvertedImageSource", typeof(ImageSource), typeof(SimpleTileEx), null);
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register("ImageStretch", typeof(Stretch), typeof(SimpleTileEx), new PropertyMetadata(Stretch.None));
        /// <summary>
        /// Starts Collapsed, so the bottom line takes no space until another value is set.
        /// </summary>
        public static readonly DependencyProperty BottomLineVisibilityProperty = DependencyProperty.Register("BottomLineVisibility", typeof(Visibility), typeof(SimpleTileEx), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Each property is registered against SimpleTileEx as owner, so it stays apart from the
        /// same-named properties registered by SimpleTile.
        /// </summary>
        public SimpleTileEx()
        {
            // Setting DefaultStyleKey to this type makes the framework look up the implicit style
            // for SimpleTileEx rather than Button's, so the tile draws with its own template.
            DefaultStyleKey = typeof(SimpleTileEx);
        }

        /// <summary>
        /// Each property below only wraps GetValue and SetValue on its registered field. Bindings,
        /// styles and animations go through the dependency property directly, so logic added to one
        /// of these setters would be bypassed by them.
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

        public string SubTitle
        {
            get { return (string)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        public double SubTitleSize
        {
            get { return (double)GetValue(SubTitleSizeProperty); }
            set { SetValue(SubTitleSizeProperty, value); }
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
