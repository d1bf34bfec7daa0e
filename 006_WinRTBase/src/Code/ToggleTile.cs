/*
 * Defines a CheckBox-based tile whose look comes from a control template looked up by its own
 * type. The dependency properties below expose title, image, margin, wrapping and bottom-line
 * settings that the template can bind to, while the checked state and content come from CheckBox.
 * Each CLR property only wraps GetValue and SetValue, so values from XAML, styles or bindings go
 * straight to the dependency property.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace WinRTBase.Code
{
    /// <summary>
    /// XAML child elements of a ToggleTile are assigned to its Content.
    /// </summary>
    [ContentProperty( Name = "Content" )]
    public class ToggleTile : CheckBox
    {
        /// <summary>
        /// Margins are stored as strings, defaulting to "0", rather than as Thickness values.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register
        (
            "TextMargin",
            typeof( string ),
            typeof( ToggleTile ),
            new PropertyMetadata( "0" )
        );

        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.Register
            (
            "ImageMargin",
            typeof( string ),
            typeof( ToggleTile ),
            new PropertyMetadata( "0" )
            );

        /// <summary>
        /// The defaults are an empty title, a title size of 24 and wrapped text.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register
        (
            "Title",
            typeof( string ),
            typeof( ToggleTile ),
            new PropertyMetadata( "" )
        );

        public static readonly DependencyProperty TitleSizeProperty = DependencyProperty.Register
            (
                "TitleSize",
                typeof( double ),
                typeof( ToggleTile ),
                new PropertyMetadata( 24D )
            );

        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register
            (
                "TextWrapping",
                typeof( TextWrapping ),
                typeof( ToggleTile ),
                new PropertyMetadata( TextWrapping.Wrap )
            );

        /// <summary>
        /// Registered without metadata, so both image sources default to null until they are set.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register
        (
            "ImageSource",
            typeof( ImageSource ),
            typeof( ToggleTile ),
            null
        );

        public static readonly DependencyProperty InvertedImageSourceProperty = DependencyProperty.Register
        (
            "InvertedImageSource",
            typeof( ImageSource ),
            typeof( ToggleTile ),
            null
        );

        /// <summary>
        /// Defaults to Stretch.None, which leaves an image at its natural size.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register
        (
            "ImageStretch",
            typeof( Stretch ),
            typeof( ToggleTile ),
            new PropertyMetadata( Stretch.None )
        );

        /// <summary>
        /// The bottom line stays collapsed unless a caller makes it visible.
        /// </summary>
        public static readonly DependencyProperty BottomLineVisibilityProperty = DependencyProperty.Register
        (
            "BottomLineVisibility",
            typeof( Visibility ),
            typeof( ToggleTile ),
            new PropertyMetadata( Visibility.Collapsed )
        );

        public ToggleTile()
        {
            // Makes the framework look up the default style under ToggleTile rather than CheckBox;
            // without this line the control would render as a plain CheckBox.
            DefaultStyleKey = typeof( ToggleTile );
        }

        /// <summary>
        /// Keep these wrappers free of logic, because XAML and bindings set the dependency property
        /// directly and bypass them.
        /// </summary>
        public string TextMargin
        {
            get { return (string)GetValue( TextMarginProperty ); }
            set { SetValue( TextMarginProperty, value ); }
        }

        public string ImageMargin
        {
            get { return (string)GetValue( ImageMarginProperty ); }
            set { SetValue( ImageMarginProperty, value ); }
        }

        public string Title
        {
            get { return (string)GetValue( TitleProperty ); }
            set { SetValue( TitleProperty, value ); }
        }

        public double TitleSize
        {
            get { return (double)GetValue( TitleSizeProperty ); }
            set { SetValue( TitleSizeProperty, value ); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue( TextWrappingProperty ); }
            set { SetValue( TextWrappingProperty, value ); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue( ImageSourceProperty ); }
            set { SetValue( ImageSourceProperty, value ); }
        }

        public ImageSource InvertedImageSource
        {
            get { return (ImageSource)GetValue( InvertedImageSourceProperty ); }
            set { SetValue( InvertedImageSourceProperty, value ); }
        }

        public Stretch ImageStretch
        {
            get { return (Stretch)GetValue( ImageStretchProperty ); }
            set { SetValue( ImageStretchProperty, value ); }
        }

        public Visibility BottomLineVisibility
        {
            get { return (Visibility)GetValue( BottomLineVisibilityProperty ); }
            set { SetValue( BottomLineVisibilityProperty, value ); }
        }
    }
}
