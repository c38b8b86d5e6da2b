/*
 * Lets the user pick a colour by dragging over a swatch image and setting alpha with a slider, and
 * exposes the result as decimal and hex channel strings. The view hands over its Image, Canvas,
 * Ellipse and Slider through the Loaded methods. Those methods must run before the mouse and
 * slider handlers touch the controls. Every colour change goes through the SelectedColor setter,
 * which refreshes the preview brush, the alpha gradient and all the channel texts together. Save
 * and Close end the dialog with true and false.
 */
using System;
using System.IO;

using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Shapes;
using System.Windows.Input;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using Image = System.Windows.Controls.Image;

namespace SELRELIA.CommonViews.ViewModels;


public class HexColorPickerViewModel : Screen
{
    
    #region Color property stuff
    
    /// <summary>
    /// A gradient from fully transparent to fully opaque in the current RGB, rebuilt on every
    /// colour change and bound as the background behind the alpha slider.
    /// </summary>
    private LinearGradientBrush _borderBackground;
    
    /// <summary>
    /// True between mouse down and mouse up on the canvas; CanvImage_MouseMove samples pixels only
    /// while it is set.
    /// </summary>
    private bool IsMouseDown;
    
    private string _alpha;
    
    private string _alphaHex;
    
    private string _red;
    
    private string _redHex;
    
    private string _blue;
    
    private string _blueHex;
    
    private string _green;
    
    private string _greenHex;
    
    private string _fullHex;
    #endregion
    
    #region Public Properties
    
    public string ColorSwatchSquare { get; set; }

    public string ColorSwatchSquare2 { get; set; }

    public string ColorSwatchCircle { get; set; }

    public Image ColorImage { get; set; }

    public Canvas CanvImage { get; set; }

    public Ellipse EllipsePixel { get; set; }

    public Slider AlphaSlider { get; set; }

    #endregion
    
    #region Private Properties
    
    /// <summary>
    /// Built from the working directory at the time the view model is created, so the swatch files
    /// are looked up in that directory's Images folder.
    /// </summary>
    private string _source = Directory.GetCurrentDirectory() + @"\Images";

    /// <summary>
    /// Starts as Transparent, so the Black assigned by ColorPickerLoaded counts as a change and the
    /// setter fills in the texts and brushes.
    /// </summary>
    private Color selectedColor = Colors.Transparent;

    private SolidColorBrush selectedColor2 = Brushes.Red;
    #endregion
    
    #region Constructors

    public HexColorPickerViewModel()
    {
        ColorSwatchSquare = _source + @"\ColorSwatchSquare.png";
        ColorSwatchSquare2 = _source + @"\ColorSwatchSquare2.png";
        ColorSwatchCircle = _source + @"\ColorSwatchCircle.png";
    }

    #endregion
    
    #region Public Methods
    
    public string Alpha
    {
        get
        {
            return _alpha;
        }
        set
        {
            _alpha = value;
            NotifyOfPropertyChange(() => Alpha);
        }
    }

    public string AlphaHex
    {
        get
        {
            return _alphaHex;
        }
        set
        {
            _alphaHex = value;
            NotifyOfPropertyChange(() => AlphaHex);
        }
    }

    public string Red
    {
        get
        {
            return _red;
        }
        set
        {
            _red = value;
            NotifyOfPropertyChange(() => Red);
        }
    }

    public string RedHex
    {
        get
        {
            return _redHex;
        }
        set
        {
            _redHex = value;
            NotifyOfPropertyChange(() => RedHex);
        }
    }

    public string Blue
    {
        get
        {
            return _blue;
        }
        set
        {
            _blue = value;
            NotifyOfPropertyChange(() => Blue);
        }
    }

    public string BlueHex
    {
        get
        {
            return _blueHex;
        }
        set
        {
            _blueHex = value;
            NotifyOfPropertyChange(() => BlueHex);
        }
    }

    public string Green
    {
        get
        {
            return _green;
        }
        set
        {
            _green = value;
            NotifyOfPropertyChange(() => Green);
        }
    }

    public string GreenHex
    {
        get
        {
            return _greenHex;
        }
        set
        {
            _greenHex = value;
            NotifyOfPropertyChange(() => GreenHex);
        }
    }

    public string FullHex
    {
        get
        {
            return _fullHex;
        }
        set
        {
            _fullHex = value;
            NotifyOfPropertyChange(() => FullHex);
        }
    }

    public Color SelectedColor
    {
        get
        {
            return selectedColor;
        }        
        private set
        {
            // Assigning an equal colour does nothing: no brush is rebuilt and no notification is
            // raised.
            if (selectedColor != value)
            {
                selectedColor = value;
                // Order matters: the brush and the gradient are built from the new value first,
                // and then UpdateTextBoxes reads the same value for the texts.
                SelectedColor2 = new SolidColorBrush(SelectedColor);
                CreateAlphaLinearBrush();
                
                UpdateTextBoxes();
            
                NotifyOfPropertyChange(() => SelectedColor);
            }
        }
    }

    public SolidColorBrush SelectedColor2
    {
        get
        {
            return selectedColor2;
        }
        set
        {
            selectedColor2 = value;
            NotifyOfPropertyChange(() => SelectedColor2);
        }
    }

    public LinearGradientBrush BorderBackground
    {
        get
        {
            return _borderBackground;
        }
        set
        {
            _borderBackground = value;
            NotifyOfPropertyChange(() => BorderBackground);
        }
    }
    #endregion
    
    #region - Swatch -
    public void Swatch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Image swatchImage = sender as Image;
        // Replaces the sampled image with the clicked swatch; ColorImageLoaded must have run first
        // so that ColorImage is set.
        ColorImage.Source = swatchImage.Source;
    }
    #endregion 
    #region - Alpha Slider -

    public void AlphaSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Keeps R, G and B and takes alpha from the slider; the byte cast truncates the double, so
        // 127.8 becomes 127.
        SelectedColor = Color.FromArgb((Byte)AlphaSlider.Value, SelectedColor.R,
                                        SelectedColor.G, SelectedColor.B);
    }

    public void CreateAlphaLinearBrush()
    {
        Color color1 = Color.FromArgb(0, SelectedColor.R, SelectedColor.G, SelectedColor.B);
        Color color2 = Color.FromArgb(255, SelectedColor.R, SelectedColor.G, SelectedColor.B);
        // The points (0,0) and (1,0) run left to right across the painted area, so the left edge
        // shows alpha 0 and the right edge shows alpha 255.
        LinearGradientBrush myBrush = 
                new LinearGradientBrush(color1,color2, new Point(0, 0), new Point(1, 0));
        BorderBackground = myBrush;
    }

    public void UpdateTextBoxes()
    {
        Alpha = SelectedColor.A.ToString();
        // "X2" pads to two digits, so values below 16 keep a leading zero: alpha 10 becomes "0A",
        // and FullHex for ARGB(255,0,10,255) is "#FF000AFF", always eight digits.
        AlphaHex = SelectedColor.A.ToString("X2");
        
        Red = SelectedColor.R.ToString();
        RedHex = SelectedColor.R.ToString("X2");

        Green = SelectedColor.G.ToString();
        GreenHex = SelectedColor.G.ToString("X2");

        Blue = SelectedColor.B.ToString();
        BlueHex = SelectedColor.B.ToString("X2");
        
        FullHex = $"#{AlphaHex}{RedHex}{GreenHex}{BlueHex}";

    }
    #endregion 
    
    #region - Color Image and Click Position -
    public void AlphaSlider_Loaded(Slider sl)
    {
        AlphaSlider = sl;
        // Default value for the slider - at max
        AlphaSlider.Value = 255;
    }

    public void ColorImageLoaded(Image i)
    {
        ColorImage = i;
        // Loads the first swatch from its file path through ImageSourceConverter, so the picker
        // opens with an image to sample.
        ColorImage.Source = new ImageSourceConverter().ConvertFromString(ColorSwatchSquare) as ImageSource;
    }

    public void CanvImageLoaded(Canvas c)
    {
        CanvImage = c;
    }
    public void EllipseLoaded(Ellipse e)
    {
        EllipsePixel = e;
    }
    public void CanvImage_MouseDown(object sender, MouseButtonEventArgs e)
    {
        IsMouseDown = true;
    }
    public void CanvImage_MouseUp(object sender, MouseButtonEventArgs e)
    {
        IsMouseDown = false;
    }
    #endregion 
    
    #region - Main Methods -
    
    
    public void CanvImage_MouseMove(object sender, MouseEventArgs e)
    {
        // Moving the pointer without the button held down does nothing.
        if (!IsMouseDown) return;
        try
        {
            // The pointer position in canvas units is truncated to integers and used directly as
            // the pixel position in the image source, and a single pixel is cropped there.
            CroppedBitmap myCroppedBitmap = new CroppedBitmap(ColorImage.Source as BitmapSource,
                new Int32Rect((int)Mouse.GetPosition(CanvImage).X,
                    (int)Mouse.GetPosition(CanvImage).Y, 1, 1));

            // Four bytes hold one pixel, and a stride of 4 is the byte width of a row that is one
            // pixel wide.
            byte[] pixels = new byte[4];
            try
            {
                myCroppedBitmap.CopyPixels(pixels, 4, 0); //pixels contain the image's colors in BGRA format
            }
            catch (Exception ex)
            {
            }

            CanvImage.InvalidateVisual();
            // Set Selected Color
            SelectedColor = Color.FromArgb((Byte)AlphaSlider.Value, pixels[2], pixels[1], pixels[0]);
             
            // Set Picked Position 
            EllipsePixel.SetValue(Canvas.LeftProperty, Mouse.GetPosition(CanvImage).X - 5);
            // Like the Left assignment above it, this offsets the marker 5 units from the pointer,
            // here upward.
            EllipsePixel.SetValue(Canvas.TopProperty, Mouse.GetPosition(CanvImage).Y - 5);

        }
        catch (Exception ex)
        {
        }
    }
    #endregion
    
    // Default Color on the Color Picker
    public void ColorPickerLoaded()
    {
        // Fires once the picker has loaded; with the slider at 255, the texts start at
        // "#FF000000".
        SelectedColor = Colors.Black;
    }

    public void Save()
    {
        // Closes with true as the dialog result, whereas Close closes with false.
        TryCloseAsync(true);
    }
    
    public void Close()
    {
        TryCloseAsync(false);
    }
}
