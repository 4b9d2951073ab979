/*
 * A WPF user control that draws a barcode itself in OnRender instead of through child elements.
 * Property setters store values in private fields and call InvalidateVisual; most of them ignore
 * writes while Rotation is not None. OnRender does the rest in order. It fills the background, has
 * a new Barcode.Barcodes object encode the data, and then draws the encoded pattern with one of
 * four layout branches picked by symbology. After that it draws the human-readable text, adds
 * ITF14 bearer bars and applies a rotation transform. The formattedText field is shared state:
 * each InitFormattedText call replaces it, and later steps read whatever was measured last.
 */
using System.Windows;
using System.Windows.Controls;     //for UserControl
using System.ComponentModel;       //for Category and Description
using System.Windows.Media;           //for Brush
using System.Globalization;
using System.Windows.Shapes;

namespace Net.PelriNex
{
    /// <summary>
    /// This Component displays Barcodes on screen.
    /// </summary>
    public partial class BarcodeControlWPF : UserControl
    {
        /// <summary>
        /// Background property
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(BarcodeControlWPF),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ChangeBackground)));

        /// <summary>
        /// Foreground property.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(BarcodeControlWPF),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ChangeForeground)));       
       
        /// <summary>
        /// Data to be encoded.
        /// </summary>
        [Category("Barcode"),
        DefaultValue("12345678"),
        Description("Data to be encoded.")]
        public string Data
        {
            // Returns the raw text last stored, which may be the sample value written by the
            // BarcodeType setter rather than anything a caller set.
            get { return (data); }
            set {
                // Unlike most properties here, Data is not blocked by Rotation, so it can change
                // the drawn barcode even while rotated.
                data = value;
                InvalidateVisual();        
            }
        }

        /// <summary>
        /// The background of the barcode.
        /// </summary>
        [Category("Barcode"),
        Description("Background Brush of the Barcode.")]
        public Brush Background
        {
            // Declaring Background here hides the inherited Control.Background, so reads and
            // writes through this class use the BackgroundProperty registered above, whose
            // callback forces a redraw.
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        private static void ChangeBackground(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for this type's own property, so the source is this
            // control; invalidating makes OnRender pick up the new brush, and a null brush falls
            // back to white there.
            BarcodeControlWPF targetControl = source as BarcodeControlWPF;            
            targetControl.InvalidateVisual();
        }

        /// <summary>
        /// The foreground of the Barcode.
        /// </summary>
        [Category("Barcode"),
        Description("Foreground Brush of the Barcode.")]
        public Brush Foreground
        {
            // Like Background, this hides the inherited Foreground so that changes go through
            // ForegroundProperty and its redraw callback; a null value falls back to black in
            // OnRender.
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        private static void ChangeForeground(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Invalidates so the bars and text are redrawn with the new foreground brush.
            BarcodeControlWPF targetControl = source as BarcodeControlWPF;
            targetControl.InvalidateVisual();
        }

        /// <summary>
        /// Text handed to the encoder on each render; the constructor fills it indirectly, because
        /// setting BarcodeType writes sample data here.
        /// </summary>
        private string data;
        /// <summary>
        /// Picks which drawing branch OnRender takes and which extended-text layout
        /// DrawExtendedText uses.
        /// </summary>
        private Barcode.Barcodes.BarcodeEnum barcodeType;
        private Barcode.Barcodes.YesNoEnum checkDigit;
        private Barcode.Barcodes.YesNoEnum humanText;
        private Barcode.Barcodes.TextAlignmentEnum textAlignment;
        private Barcode.Barcodes.TextLocationEnum textLocation;
        private Barcode.Barcodes.EANStandardsEnum eanStandards;
        private Barcode.Barcodes.YesNoEnum extendedStyle;
        private Barcode.Barcodes.BearersEnum bearersBar;
        /// <summary>
        /// While this is anything other than None, every setter except Data, Background,
        /// Foreground, Rotation, FromRotated and OldRect drops the assigned value without error.
        /// </summary>
        private Barcode.Barcodes.RotateEnum rotate;
        /// <summary>
        /// Width of one module in drawing units; 0 means the module width is derived from the
        /// control's width, and a positive value instead fixes it and resizes the control.
        /// </summary>
        private double minBarWidth;
        private int fromRotated;
        private Rectangle oldRect;       
        /// <summary>
        /// Wide-to-narrow element ratio for the Code 39 family, also used as the ITF14 bearer
        /// thickness in modules; the constructor never sets it, so it starts at 0 until OnRender
        /// resets out-of-range values to 3.
        /// </summary>
        private double barWidthRatio;
        /// <summary>
        /// ITF14 quiet zone measured in modules; a value of 0 is replaced by 10 the first time an
        /// ITF14 is rendered.
        /// </summary>
        private int qzone;
        /// <summary>
        /// Module width from the EAN branch as computed before the clamp to 1; DrawExtendedText
        /// places its digits by this value, so it is only meaningful after an EAN-family render.
        /// </summary>
        private double skipBarWidth;
        
        /// <summary>
        /// Resolved once per render from Background and Foreground with fallbacks. Both are used
        /// for bars and text and must be set before InitFormattedText runs.
        /// </summary>
        private Brush whiteBrush;        
        private Brush blackBrush;

        /// <summary>
        /// Holds the most recent measured text; the ITF14 bearer code reads its Height after
        /// DrawHumanText, so the order of measurements matters.
        /// </summary>
        private FormattedText formattedText;
        

        /// <summary>
        /// BarcodeControlWPF Constructor
        /// Sets all properties to default values on initial load.
        /// </summary>
        public BarcodeControlWPF()
        {
            // InitializeComponent runs first, then the setters; HumanText, BearersBar,
            // MinBarWidth, BarWidthRatio and ITFQuietZone are not assigned here and keep their
            // field defaults.
            InitializeComponent();
            TextAlignment = Barcode.Barcodes.TextAlignmentEnum.Center;
            TextLocation = Barcode.Barcodes.TextLocationEnum.Bottom;
            CheckDigit = Barcode.Barcodes.YesNoEnum.No;            
            ExtendedStyle = Barcode.Barcodes.YesNoEnum.No;
            EANStandards = Barcode.Barcodes.EANStandardsEnum.None;
            // Set last on purpose in effect: this setter also overwrites data, leaving the sample
            // "12345678" as the initial Data.
            BarcodeType = Barcode.Barcodes.BarcodeEnum.Code39;
        }

        /// <summary>
        /// Barcode Symbology. If the barcode is rotated, resetting of this property is not allowed.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.BarcodeEnum.Code39),
        Description("Barcode Symbology")]
        public Barcode.Barcodes.BarcodeEnum BarcodeType
        {
           get { return (barcodeType); }
           set
           {
               // When rotated, the assignment is ignored entirely, including the data reset below.
               if (rotate == Barcode.Barcodes.RotateEnum.None)
               {                   
                   barcodeType = value;
                   // Each accepted type change replaces Data with sample text, and the two types
                   // that need a leading application identifier get "(01)12345678". Callers must
                   // therefore set BarcodeType before Data, or their data is lost.
                   if ((barcodeType == Barcode.Barcodes.BarcodeEnum.UCCEAN) || (barcodeType == Barcode.Barcodes.BarcodeEnum.GS1DatabarExpanded))
                       data = "(01)12345678";
                   else
                       data = "12345678";
                   InvalidateVisual();               
               }
           }
        }

        /// <summary>
        /// CheckDigit. If the barcode is rotated, resetting of this property is not allowed.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.YesNoEnum.No),
        Description("The Check Digit of the data encoded.")]
        public Barcode.Barcodes.YesNoEnum CheckDigit
        {
            get { return (checkDigit); }
            set { 
                // Same rotation guard as the other barcode settings; the flag is only forwarded to
                // the encoder in OnRender.
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    checkDigit = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Human Readable Text.
        /// This property applies to all barcodes.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.YesNoEnum.Yes),
        Description("The Human Readable Text of the barcode.")]
        public Barcode.Barcodes.YesNoEnum HumanText
        {
            get { return (humanText); }
            set {
                // Even when set to No, DrawHumanText still measures the text, so ITF14 bearers
                // keep their offsets for it.
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    humanText = value;                    
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Human Readable Text Alignment Property.
        /// This property applies to all barcodes.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.TextAlignmentEnum.Center),
        Description("Human Readable Text Alignment.")]        
        public Barcode.Barcodes.TextAlignmentEnum TextAlignment
        {
            get { return (textAlignment); }
            set {
                // Alignment is applied in DrawHumanText; the extended EAN/UPC text path overrides
                // it and always starts at the left edge.
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    textAlignment = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Human Readable Text Location Property.
        /// This property applies to all barcodes.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.TextLocationEnum.Bottom),
        Description("Human Readable Text Location.")]
        public Barcode.Barcodes.TextLocationEnum TextLocation
        {
            get { return (textLocation); }
            set { 
                // Location also decides whether extended style applies, because the EAN guard
                // extension only happens for Bottom.
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    textLocation = value;                    
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// EAN.UCC standards compliant text on the bottom.
        /// This property applies to the EAN13 barcode only.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.EANStandardsEnum.None),
        Description("Add ISBN, ISBN13 or ISSN standard text. This property only applies to EAN13 barcode.")]
        public Barcode.Barcodes.EANStandardsEnum EANStandards
        {
            get { return (eanStandards); }
            set { 
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    // Only read for EAN13 in DrawHumanText, where a non-None value draws the
                    // encoder's EANText on the edge opposite the human text.
                    eanStandards = value;                    
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// UPC EAN Extended Style.
        /// This property applies to the EAN8/EAN13/EAN2/EAN5/UCCEAN/UPCA/UPCE barcodes only.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.YesNoEnum.No),
        Description("UPC EAN Extended Style.")]
        public Barcode.Barcodes.YesNoEnum ExtendedStyle
        {
            get { return (extendedStyle); }
            set {
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    // Has an effect only for EAN13, EAN8, UPCA and UPCE with TextLocation Bottom;
                    // other types in the EAN branch ignore it.
                    extendedStyle = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Bearers Bar for the ITF14 barcode.
        /// This property applies to the ITF14 barcode only.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.BearersEnum.TopBottom),
        Description("ITF14 Bearers Bar.")]        
        public Barcode.Barcodes.BearersEnum BearersBar
        {
            get { return (bearersBar); }
            set { 
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    // Read only on ITF14 renders, both for width reservation and for the bearer
                    // rectangles drawn after the text.
                    bearersBar = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Rotate Barcode.
        /// Once a barcode is rotated, resizing and setting of other barcode properties are disallowed.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(Barcode.Barcodes.RotateEnum.None),
        Description("Rotate Barcode. Once a barcode is rotated, resizing and setting of other barcode properties are disallowed.")]
        public Barcode.Barcodes.RotateEnum Rotation
        {
            get { return (rotate); }
            set {
                // Rotation itself is never guarded, so setting it back to None is the only way to
                // make the other setters accept values again.
                rotate = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// MinBarWidth Property
        /// Maybe used at the same time with the Width and Height properties.
        /// This property applies to all barcodes.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(0.0),
        Description("Minimum Bar Width in Twips. 1 twip = 1/1440 inch. A typical value to start with is 35. If set to 0, the minimum bar width will be automatically calculated based on the bounding box.")]
        public double MinBarWidth
        {
            get { return minBarWidth; }
            set { 
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    // Values outside 0..1000 fall back to 0, meaning automatic width; for example
                    // 1500 becomes 0, not 1000.
                    if (value >= 0 && value <= 1000)
                        minBarWidth = value;
                    else
                        minBarWidth = 0;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// FromRotated.
        /// </summary>
        [Category("Barcode"),
        Browsable(false),
        DefaultValue(0),
        Description("FromRotated.")]
        public int FromRotated
        {
            // Plain storage with no validation and no redraw.
            get { return fromRotated; }
            set { fromRotated=value; }
        }
        
        /// <summary>
        /// OldRect.
        /// </summary>
        [Category("Barcode"),
        Browsable(false),
        DefaultValue(0),
        Description("OldRect")]
        public Rectangle OldRect
        {
            // Plain storage with no redraw; OnRender does not consult it.
            get { return oldRect;}
            set { oldRect= value;}
        }

        /// <summary>
        /// Thick to Thin Bar Ratio
        /// </summary>
        [Category("Barcode"),
        DefaultValue(3.0),
        Description("Thick to Thin Bar Ratio. A value from 2.0 to 3.0. This property only applies to the Code 39, Code 39 ASCII, Codabar, I2OF5 and ITF14 barcodes.")]
        public double BarWidthRatio
        {
            get { return barWidthRatio; }
            set { 
                if (rotate == Barcode.Barcodes.RotateEnum.None)
                {
                    // Values outside 2..3 become 3 rather than being clamped to the nearest bound,
                    // so 1.5 becomes 3.
                    if (value >= 2 && value <=3)                                    
                        barWidthRatio = value;
                    else
                        barWidthRatio = 3;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Quiet Zone Property.
        /// This property applies to the ITF14 barcode only.
        /// </summary>
        [Category("Barcode"),
        DefaultValue(0),
        Description("ITF14 Barcode Quiet Zone. Values from 10x to 15x of the MinBarWidth are allowed.")]
        public int ITFQuietZone
        {
            get { return qzone; }
            set { 
                if(rotate==Barcode.Barcodes.RotateEnum.None)
                {
                    // Values outside 10..15 become 10; for example 20 becomes 10.
                    if (value >= 10 && value <= 15)
                        qzone = value;
                    else
                        qzone = 10;
                    InvalidateVisual();
                }
            }
        }
        
        /// <summary>
        /// OnRender Method. Framework method.
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // OnRender rebuilds the whole barcode on every call. Each branch turns encoded pattern
            // characters into rectangles left to right, choosing a module width either from
            // MinBarWidth or by dividing the available width by the total module count.
            string barcodeStr = "";
            string humanTextStr = "";
            string eanStr = "";            
            double barWidth = 0;

            // clrect keeps the full control size for the text and bearer steps, while drawRect is
            // resized and reused by the branches.
            Rect clrect = new Rect(0, 0, ActualWidth, ActualHeight);
            Rect drawRect = new Rect(0, 0, ActualWidth, ActualHeight);

            if (Background == null)
                whiteBrush = Brushes.White;
            else
                whiteBrush = Background;

            if (Foreground == null)
                blackBrush = Brushes.Black;
            else
                blackBrush = Foreground;

            // Paints the whole area first, so light elements drawn later in the background brush
            // blend with it.
            drawingContext.DrawRectangle(whiteBrush, new Pen(whiteBrush, 1), drawRect);

            // A fresh encoder per render; its properties must be set before encode(), and
            // EncodedData, HumanText and EANText are read only after it.
            Barcode.Barcodes bc = new Barcode.Barcodes();
            bc.BarcodeType = barcodeType;
            bc.CheckDigit = CheckDigit;
            bc.EANStandards = EANStandards;
            bc.Data = data;
            bc.encode();                        
            barcodeStr = bc.EncodedData;     
            humanTextStr = bc.HumanText;
            eanStr = bc.EANText;            
#region RSS
            if(barcodeType == Barcode.Barcodes.BarcodeEnum.GS1Databar14 ||                 
               barcodeType == Barcode.Barcodes.BarcodeEnum.GS1DatabarTruncated ||
               barcodeType == Barcode.Barcodes.BarcodeEnum.GS1DatabarLimited ||
               barcodeType == Barcode.Barcodes.BarcodeEnum.GS1DatabarExpanded)
            {
                // Sums the runs into the total module count, so "AbC" gives 1 + 2 + 3 = 6 modules.
                int totalChars=0;
                for(int j=0; j<barcodeStr.Length; j++)
                {
                    if(barcodeStr[j]=='A' || barcodeStr[j]=='a') totalChars+=1;
                    if(barcodeStr[j]=='B' || barcodeStr[j]=='b') totalChars+=2;
                    if(barcodeStr[j]=='C' || barcodeStr[j]=='c') totalChars+=3;
                    if(barcodeStr[j]=='D' || barcodeStr[j]=='d') totalChars+=4;
                    if(barcodeStr[j]=='E' || barcodeStr[j]=='e') totalChars+=5;
                    if(barcodeStr[j]=='F' || barcodeStr[j]=='f') totalChars+=6;
                    if(barcodeStr[j]=='G' || barcodeStr[j]=='g') totalChars+=7;
                    if(barcodeStr[j]=='H' || barcodeStr[j]=='h') totalChars+=8;
                    if(barcodeStr[j]=='I' || barcodeStr[j]=='i') totalChars+=9;                    
                }
                
                // With a fixed module width and no quarter-turn rotation, the control width is set
                // to modules × width truncated to an int; for example 2 × 96 gives 192.
                if (minBarWidth > 0)
                {
                    barWidth = minBarWidth;
                    if (!(rotate == Barcode.Barcodes.RotateEnum.Angle90 || rotate == Barcode.Barcodes.RotateEnum.Angle270))
                    {
                        drawRect.Width = (int)(barWidth * totalChars);
                        this.Width = drawRect.Width;
                    }
                }                                
                else
                    barWidth = drawRect.Width / totalChars;

                // Module width never drops below 1, so a 150-wide control with 300 modules draws
                // 300 wide and overflows its bounds.
                if (barWidth < 1)
                    barWidth = 1;
                
                double drawX = 0;
                double drawY = drawRect.Height;

                // The truncated variant uses a fixed bar height of 13 modules plus text. With
                // barWidth 2 and text height 16 the rect is 42 tall, drawY is 26 + 8 = 34, and the
                // control Height becomes 34.
                if(barcodeType == Barcode.Barcodes.BarcodeEnum.GS1DatabarTruncated)
                {
                    double txtHeight = 0;
                    if (HumanText == Barcode.Barcodes.YesNoEnum.Yes)
                    {
                        InitFormattedText(humanTextStr);
                        txtHeight = formattedText.Height;
                    }

                    drawRect = new Rect(0, 0, barWidth * totalChars, 13 * barWidth + txtHeight);
                    drawY = 13 * barWidth + txtHeight / 2;
                    this.Height = drawY;
                }

                Brush brush = null;                
                // Characters outside A–I/a–i leave width at 0, so they draw nothing and do not
                // advance the position.
                for (int k = 0; k < barcodeStr.Length; k++)
                {
                    double width = 0;
                    if (barcodeStr[k] == 'A' || barcodeStr[k] == 'B' || barcodeStr[k] == 'C' || barcodeStr[k] == 'D' || barcodeStr[k] == 'E' || barcodeStr[k] == 'F' || barcodeStr[k] == 'G' || barcodeStr[k] == 'H' || barcodeStr[k] == 'I')
                        brush = blackBrush;
                    else
                        brush = whiteBrush;
                    
                    if (barcodeStr[k] == 'a' || barcodeStr[k] == 'A') width = barWidth * 1;
                    if (barcodeStr[k] == 'b' || barcodeStr[k] == 'B') width = barWidth * 2;
                    if (barcodeStr[k] == 'c' || barcodeStr[k] == 'C') width = barWidth * 3;
                    if (barcodeStr[k] == 'd' || barcodeStr[k] == 'D') width = barWidth * 4;
                    if (barcodeStr[k] == 'e' || barcodeStr[k] == 'E') width = barWidth * 5;
                    if (barcodeStr[k] == 'f' || barcodeStr[k] == 'F') width = barWidth * 6;
                    if (barcodeStr[k] == 'g' || barcodeStr[k] == 'G') width = barWidth * 7;
                    if (barcodeStr[k] == 'h' || barcodeStr[k] == 'H') width = barWidth * 8;
                    if (barcodeStr[k] == 'i' || barcodeStr[k] == 'I') width = barWidth * 9;
                    
                    // Bars run from the top down to drawY, which is the full height for the
                    // non-truncated variants; the text strip drawn later covers their lower ends.
                    drawRect = new Rect(drawX, 0, width, drawY);
                    drawingContext.DrawRectangle(brush, new Pen(), drawRect);
                    drawX += width;                    
                }
            }
#endregion

#region POSTNET
            else if (barcodeType == Barcode.Barcodes.BarcodeEnum.POSTNET)
            {
                double barcodeDrawWidth;
                double barcodeDrawHeight;

                double barWidthSmall;
                double barWidthLarge;

                double txtHeight = 0;
                double topTextHeight = 0;

                // Fixed narrow and wide widths of 1.92 and 2.496 units; POSTNET ignores
                // MinBarWidth and the control's size.
                barWidthSmall = 0.02 * 96;
                barWidthLarge = 0.026 * 96;
                // Width comes from the human text length, not from the pattern. Each character
                // counts 5 × 1.92 + 5 × 2.496 = 22.08, plus 6.336 in total, so 5 characters give
                // 116.736.
                barcodeDrawWidth = humanTextStr.Length * 5 * barWidthSmall + humanTextStr.Length * 5 * barWidthLarge + 4 * 0.96 + 4 * 0.624;

                if (HumanText == Barcode.Barcodes.YesNoEnum.Yes)
                {
                    InitFormattedText(humanTextStr);
                    txtHeight = formattedText.Height;
                    if (TextLocation == Barcode.Barcodes.TextLocationEnum.Top)
                        topTextHeight = txtHeight;
                }

                // Bar area is always 12 units tall plus any text, and the control's Width and
                // Height are overwritten on every render.
                barcodeDrawHeight = 12 + txtHeight;
                drawRect = new Rect(0, 0, barcodeDrawWidth, barcodeDrawHeight);
                this.Width = barcodeDrawWidth;
                this.Height = barcodeDrawHeight;

                // Every bar is 1.92 wide, and each 's' gap is 1.3 times that, 2.496.
                barWidth = 3 * 0.64;
                double drawX = 0;
                double drawY = drawRect.Height;
                double barAreaHeight = drawY - txtHeight;

                for (int k = 0; k < barcodeStr.Length; k++)
                {                    
                    // A 'b' draws a full-height bar, and the text strip drawn later hides the part
                    // below the bar area.
                    if (barcodeStr[k] == 'b')
                    {                        
                        drawRect = new Rect(drawX, 0, barWidth, drawY);
                        drawingContext.DrawRectangle(blackBrush, new Pen(), drawRect);
                        drawX += barWidth;
                    }

                    // An 'i' draws a short bar, 40% of the bar area, in the lower part of that
                    // area and shifted down by any top text. With a 12-unit area it starts at 7.2
                    // and is 4.8 tall.
                    if (barcodeStr[k] == 'i')
                    {                       
                        drawRect = new Rect(drawX, topTextHeight + 0.6 * barAreaHeight, barWidth, 0.4 * barAreaHeight);
                        drawingContext.DrawRectangle(blackBrush, new Pen(), drawRect);
                        drawX += barWidth;
                    }
                    else if (barcodeStr[k] == 's')
                    {
                        drawRect = new Rect(drawX, 0, 1.3 * barWidth, drawY);
                        drawingContext.DrawRectangle(whiteBrush, new Pen(), drawRect);
                        drawX += 1.3 * barWidth;
                    }
                }
            }
#endregion

#region EAN
            else if ((barcodeType == Barcode.Barcodes.BarcodeEnum.EAN13) ||
                        (barcodeType == Barcode.Barcodes.BarcodeEnum.EAN8) ||
                        (barcodeType == Barcode.Barcodes.BarcodeEnum.UPCA) ||
                        (barcodeType == Barcode.Barcodes.BarcodeEnum.UPCE) ||

                       (barcodeType == Barcode.Barcodes.BarcodeEnum.UCCEAN) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.Industrial2of5) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.EXT2) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.EXT5) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.Code93) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.Code128A) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.Code128B) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.Code128C) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.Code128) ||
                       (barcodeType == Barcode.Barcodes.BarcodeEnum.ModifiedPlessy))                       
            {
                // In this branch each 'b' or 'w' is exactly one module. Guard values stay 0 unless
                // extended style applies to EAN13, EAN8, UPCA or UPCE with text at the bottom.
                double guardHeight = 0;
                double guardWidth = 0;
                double guardWidthHalf = 0;
                if ((ExtendedStyle == Barcode.Barcodes.YesNoEnum.Yes) && (TextLocation==Barcode.Barcodes.TextLocationEnum.Bottom))
                {
                    if ((BarcodeType == Barcode.Barcodes.BarcodeEnum.EAN13) ||
                               (BarcodeType == Barcode.Barcodes.BarcodeEnum.EAN8) ||
                               (BarcodeType == Barcode.Barcodes.BarcodeEnum.UPCA) ||
                               (BarcodeType == Barcode.Barcodes.BarcodeEnum.UPCE))
                    {
                        char firstChar = '0';
                        // An empty text falls back to '0' so there is still a character to measure
                        // the guard width from.
                        if ((humanTextStr != null) && (humanTextStr != ""))
                        {
                            firstChar = humanTextStr[0];
                        }
                        InitFormattedText(firstChar.ToString());
                        if (BarcodeType == Barcode.Barcodes.BarcodeEnum.EAN8)
                            guardWidth = 0;
                        else
                        {
                            // Reserves room on the left for the leading digit plus 1 unit; UPCA
                            // and UPCE reserve the same room on the right for the trailing digit,
                            // and EAN8 reserves none.
                            guardWidth = formattedText.Width + 1;
                        }
                        if ((BarcodeType == Barcode.Barcodes.BarcodeEnum.UPCA) || (BarcodeType == Barcode.Barcodes.BarcodeEnum.UPCE))
                        {
                            guardWidthHalf = guardWidth;
                        }
                        // Bars stop half a text height above the bottom. DrawExtendedText later
                        // paints boxes only under the digit groups, so bars outside those boxes
                        // keep this extra length.
                        guardHeight = formattedText.Height / 2;

                    }    
                }

                if (minBarWidth > 0)
                {
                    barWidth = minBarWidth;
                    if (!(rotate == Barcode.Barcodes.RotateEnum.Angle90 || rotate == Barcode.Barcodes.RotateEnum.Angle270))
                    {
                        // Fixed width: modules × width plus both guard spaces, truncated to an
                        // int, so 95 × 2 + 10 + 10 = 210.
                        drawRect.Width = (int)(barWidth * barcodeStr.Length + guardWidth + guardWidthHalf);
                        this.Width = drawRect.Width;
                    }
                }
                else
                    barWidth = (drawRect.Width - guardWidth - guardWidthHalf) / barcodeStr.Length;
                                
                // Saved before the clamp, so with a width of 0.8 the bars are drawn 1 wide while
                // DrawExtendedText spaces digits by 0.8.
                skipBarWidth = barWidth;
                if (barWidth < 1)
                    barWidth = 1;
                
                // Bars start after the left guard space, and drawing stops at drawY.
                double drawX = guardWidth;
                double drawY = drawRect.Height - guardHeight;
                               
                for (int k = 0; k < barcodeStr.Length; k++)
                {
                    if (barcodeStr[k] == 'b')
                    {
                        drawRect = new Rect(drawX, 0, barWidth, drawY);
                        drawingContext.DrawRectangle(blackBrush, new Pen(), drawRect);
                        drawX += barWidth;
                    }
                    else if (barcodeStr[k] == 'w')
                    {
                        drawRect = new Rect(drawX, 0, barWidth, drawY);
                        drawingContext.DrawRectangle(whiteBrush, new Pen(), drawRect);
                        drawX += barWidth;
                    }
                }
            }
#endregion

#region Code 39 and ITF14
            else if ((barcodeType == Barcode.Barcodes.BarcodeEnum.Code39) ||
                     (barcodeType == Barcode.Barcodes.BarcodeEnum.Code39ASCII) ||
                     (barcodeType == Barcode.Barcodes.BarcodeEnum.CodeCodabar) ||
                     (barcodeType == Barcode.Barcodes.BarcodeEnum.I2of5) ||
                     (barcodeType == Barcode.Barcodes.BarcodeEnum.ITF14))
            {
                // Here 't' is a narrow element and 'w' a wide one. Elements alternate dark and
                // light no matter which letter they are, starting dark.
                int totalThinBar = 0;
                double totalThickBar = 0;
                double totalWidth = 0;

                // Repeats the setter's check because the field starts at 0 when BarWidthRatio was
                // never set; the reset to 3 is stored in the field.
                if ((!(barWidthRatio >= 2)) || (!(barWidthRatio <= 3)))
                    barWidthRatio = 3;

                for (int k = 0; k < barcodeStr.Length; k++)
                {
                    // 't' is a thin element counted as one module; 'w' is a wide element counted
                    // as barWidthRatio modules.
                    if (barcodeStr[k] == 't')
                    {
                        totalThinBar++;
                    }
                    else if (barcodeStr[k] == 'w')
                    {
                        totalThickBar += barWidthRatio;
                    }
                }

                if (barcodeType == Barcode.Barcodes.BarcodeEnum.ITF14)
                {
                    if (qzone == 0) qzone = 10;
                    if (BearersBar == Barcode.Barcodes.BearersEnum.TopBottom)
                    {
                        // TopBottom reserves a quiet zone on each side, and Rectangle also
                        // reserves a vertical bearer of barWidthRatio modules on each side. Any
                        // other BearersBar value reserves nothing.
                        totalWidth = totalWidth + qzone + qzone;
                    }
                    else if (BearersBar == Barcode.Barcodes.BearersEnum.Rectangle)
                    {
                        totalWidth = totalWidth + qzone + qzone + barWidthRatio + barWidthRatio;
                    }
                }
                
                // Total width in modules. For example, 10 narrow and 3 wide elements at ratio 3
                // give 19, plus 20 for an ITF14 with TopBottom bearers and a 10-module quiet zone.
                totalWidth = totalWidth + totalThinBar + totalThickBar;
                if (minBarWidth > 0)
                {
                    // The value passes through float, so the module width keeps only single
                    // precision even though it is stored in a double.
                    barWidth = (float)minBarWidth;
                    if (!(rotate == Barcode.Barcodes.RotateEnum.Angle90 || rotate == Barcode.Barcodes.RotateEnum.Angle270))
                    {
                        drawRect.Width = (int)(barWidth * totalWidth);
                        this.Width = drawRect.Width;
                    }
                }
                else
                    barWidth = (float)(drawRect.Width / totalWidth);

                if (barWidth < 1)
                    barWidth = 1;
                
                double thickBarWidth = barWidth * barWidthRatio;


                double drawX = 0;
                if (barcodeType == Barcode.Barcodes.BarcodeEnum.ITF14)
                {
                    // Drawing starts after the left quiet zone, and also after the left bearer for
                    // Rectangle, matching what was reserved in totalWidth.
                    if (BearersBar == Barcode.Barcodes.BearersEnum.TopBottom)
                        drawX += qzone * barWidth;
                    else if (BearersBar == Barcode.Barcodes.BearersEnum.Rectangle)
                        drawX += (qzone + barWidthRatio) * barWidth;
                }
                
                // Toggles after every pattern character, including characters other than 't' and
                // 'w', which keeps the dark/light alternation tied to position.
                int borderBarFlag = 0;
                Brush fillColor;
                
                for (int k = 0; k < barcodeStr.Length; k++)
                {
                    if (borderBarFlag == 0)
                        fillColor = blackBrush;
                    else
                        fillColor = whiteBrush;
                    
                    if (barcodeStr[k] == 't')
                    {                       
                        // Uses the full control height carried in drawRect; the text strip and
                        // ITF14 bearers are drawn over the bars afterwards.
                        drawRect = new Rect(drawX, 0, barWidth, drawRect.Height);
                        drawingContext.DrawRectangle(fillColor, new Pen(), drawRect);
                        drawX += barWidth;
                    }
                    else if (barcodeStr[k] == 'w')
                    {                        
                        drawRect = new Rect(drawX, 0, thickBarWidth, drawRect.Height);
                        drawingContext.DrawRectangle(fillColor, new Pen(), drawRect);
                        drawX += thickBarWidth;
                    }
                    if (borderBarFlag == 0)
                        borderBarFlag = 1;
                    else
                        borderBarFlag = 0;                    
                }                
            }
#endregion           
            // Drawn after the bars so that the text's background strip hides the bar ends
            // underneath it.
            DrawHumanText(drawingContext, clrect, humanTextStr, eanStr);

            // Resets to the full control rectangle because the branches above left drawRect as the
            // last drawn bar.
            drawRect = clrect;

            if (BarcodeType == Barcode.Barcodes.BarcodeEnum.ITF14)
            {
                if (BearersBar == Barcode.Barcodes.BearersEnum.TopBottom)
                {
                    // Bearer thickness is barWidthRatio modules. formattedText still holds the
                    // human text measured in DrawHumanText, even when HumanText is No. With height
                    // 100, text 16, ratio 3 and module 2, the bottom bearer sits at 100 − 16 − 6 =
                    // 78.
                    double bearerWidth = barWidthRatio * barWidth;
                    if (TextLocation == Barcode.Barcodes.TextLocationEnum.Bottom)
                    {
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0, drawRect.Width, bearerWidth));
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0 + drawRect.Height - formattedText.Height - bearerWidth, drawRect.Width, bearerWidth));
                    }
                    else
                    {
                        // With text on top, both horizontal bearers move down so the upper one
                        // sits just below the text.
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0 + formattedText.Height, drawRect.Width, bearerWidth));
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0 + drawRect.Height - bearerWidth, drawRect.Width, bearerWidth));
                    }
                }
                else
                {
                    double bearerWidth = barWidthRatio * barWidth;
                    if (TextLocation == Barcode.Barcodes.TextLocationEnum.Bottom)
                    {
                        // Rectangle mode adds two vertical bearers spanning the height above the
                        // text, then the same two horizontal bearers as TopBottom.
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0, bearerWidth, drawRect.Height - formattedText.Height));
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(drawRect.Width - bearerWidth, 0, bearerWidth, drawRect.Height - formattedText.Height));

                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0, drawRect.Width, bearerWidth));
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0 + drawRect.Height - formattedText.Height - bearerWidth, drawRect.Width, bearerWidth));
                    }
                    else
                    {
                        // Top-text variant: the vertical bearers start below the text and run to
                        // the bottom edge.
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0 + formattedText.Height, bearerWidth, drawRect.Height - formattedText.Height));
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(drawRect.Width - bearerWidth, 0 + formattedText.Height, bearerWidth, drawRect.Height - formattedText.Height));

                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0 + formattedText.Height, drawRect.Width, bearerWidth));
                        drawingContext.DrawRectangle(blackBrush, new Pen(blackBrush, 1), new Rect(0, 0 + drawRect.Height - bearerWidth, drawRect.Width, bearerWidth));
                    }
                }
            }

            // Rotation is applied as a transform about the control's center after drawing; None
            // clears any earlier transform, and the quarter turns are also why width resizing is
            // skipped above.
            if (rotate == Barcode.Barcodes.RotateEnum.Angle90)
                RenderTransform = new RotateTransform(90, ActualWidth / 2, ActualHeight / 2);
            else if (rotate == Barcode.Barcodes.RotateEnum.Angle180)
                RenderTransform = new RotateTransform(180, ActualWidth / 2, ActualHeight / 2);
            else if (rotate == Barcode.Barcodes.RotateEnum.Angle270)
                RenderTransform = new RotateTransform(270, ActualWidth / 2, ActualHeight / 2);
            else
                RenderTransform = null;
        }
        
        private void InitFormattedText(string text)
        {
            // Replaces the shared formattedText with the given text measured in the control's
            // FontFamily and FontSize, en-us culture and left-to-right flow. blackBrush must
            // already be set, which OnRender does before any call.
            formattedText = new FormattedText(text,
                        CultureInfo.GetCultureInfo("en-us"),
                        FlowDirection.LeftToRight,
                        new Typeface(FontFamily.ToString()),
                        FontSize, blackBrush);
        }

        private void DrawHumanText(DrawingContext drawingContext, Rect clrect, string humanTextStr, string eanStr)
        {
            // Always measures the human text, even when it will not be drawn, so later readers of
            // formattedText get its size.
            InitFormattedText(humanTextStr);

            double humanTextWidth = formattedText.Width;

            double wndwidth = ActualWidth;
                        
            double textHeight = formattedText.Height;

            double textX = 0;            
            double textY = 0;

            if (TextAlignment == Barcode.Barcodes.TextAlignmentEnum.Left)
            {
                textX = 0;                
            }
            else if (TextAlignment == Barcode.Barcodes.TextAlignmentEnum.Center)
            {
                // Centering uses ActualWidth; a 200-wide control and 80-wide text give x = 60.
                textX = (wndwidth - humanTextWidth) / 2;
            }
            else if (TextAlignment == Barcode.Barcodes.TextAlignmentEnum.Right)
            {
                textX = wndwidth - humanTextWidth;
            }

            if (TextLocation == Barcode.Barcodes.TextLocationEnum.Bottom)
            {
                textY = clrect.Height - textHeight;
            }
            else if (TextLocation == Barcode.Barcodes.TextLocationEnum.Top)
            {
                textY = 0;
            }

            // Nothing is drawn when HumanText is No or the encoder returned null or empty text.
            if((HumanText == Barcode.Barcodes.YesNoEnum.Yes)&&(humanTextStr!=null) &&(humanTextStr!=""))
            {
                bool extendedDrawn = false;
                // The extended layout replaces the single text run for the four EAN/UPC types at
                // the bottom, and starts at x = 0 regardless of TextAlignment.
                if ((ExtendedStyle == Barcode.Barcodes.YesNoEnum.Yes) && (TextLocation == Barcode.Barcodes.TextLocationEnum.Bottom))
                {
                    if ((BarcodeType == Barcode.Barcodes.BarcodeEnum.EAN13) ||
                               (BarcodeType == Barcode.Barcodes.BarcodeEnum.EAN8) ||
                               (BarcodeType == Barcode.Barcodes.BarcodeEnum.UPCA) ||
                               (BarcodeType == Barcode.Barcodes.BarcodeEnum.UPCE))
                    {
                        textX = 0;
                        DrawExtendedText(drawingContext, humanTextStr, whiteBrush, blackBrush, textHeight, textX, textY);
                        extendedDrawn = true;
                    }
                }
                if (!extendedDrawn)
                {
                    // A strip one unit taller than the text, filled with the background brush,
                    // covers the bar ends before the text is drawn onto it.
                    drawingContext.DrawRectangle(whiteBrush, new Pen(whiteBrush, 1), new Rect(0, textY, wndwidth, textHeight + 1));                
                    drawingContext.DrawText(formattedText, new Point(textX, textY));
                }
                // For EAN13 with a standard chosen, the encoder's EANText goes on the opposite
                // edge from the human text: at the top when the text is at the bottom, and the
                // reverse. It reuses the human text's height for its strip.
                if (BarcodeType == Barcode.Barcodes.BarcodeEnum.EAN13)
                {
                    if (EANStandards != Barcode.Barcodes.EANStandardsEnum.None)
                    {
                        InitFormattedText(eanStr);
                        humanTextWidth = formattedText.Width;

                        if (TextAlignment == Barcode.Barcodes.TextAlignmentEnum.Left)
                        {
                            textX = 0;                           
                        }
                        else if (TextAlignment == Barcode.Barcodes.TextAlignmentEnum.Center)
                        {
                            textX = (wndwidth - humanTextWidth) / 2;
                        }
                        else if (TextAlignment == Barcode.Barcodes.TextAlignmentEnum.Right)
                        {
                            textX = wndwidth - humanTextWidth;
                        }

                        if (TextLocation == Barcode.Barcodes.TextLocationEnum.Bottom)
                        {
                            textY = 0;
                        }
                        else if (TextLocation == Barcode.Barcodes.TextLocationEnum.Top)
                        {
                            textY = clrect.Height - textHeight;
                        }

                        drawingContext.DrawRectangle(whiteBrush, new Pen(whiteBrush, 1), new Rect(0, textY, wndwidth, textHeight));
                        drawingContext.DrawText(formattedText, new Point(textX, textY));
                    }
                }
            }
        }

        private void DrawExtendedText(DrawingContext drawingContext, string humanTextStr, Brush backgroundBrush, Brush foregroundBrush, double textHeight, double textX, double textY)
        {
            double gwidth;
            
            if (BarcodeType == Barcode.Barcodes.BarcodeEnum.EAN13)
            {
                // EAN13 layout in modules of skipBarWidth: the leading digit sits in the left
                // guard space, then two boxes of 42 modules each hold 6 digits centered in
                // 7-module cells. humanTextStr needs at least 13 characters.
                InitFormattedText(humanTextStr[0].ToString());                
                gwidth = formattedText.Width;

                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0, textY, formattedText.Width, textHeight));
                drawingContext.DrawText(formattedText, new Point(textX, textY));

                // With skipBarWidth 2 each digit cell is 14 wide. If gwidth is 9, the first box
                // starts at 9 + 6 + 2 = 17 and is 84 wide.
                double digitWidth = (skipBarWidth * 42) / 6;
                                
                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0+gwidth+(skipBarWidth*3)+2, textY, skipBarWidth*42, textHeight));

                int i;
                for (i = 0; i < 6; i++)
                {
                    InitFormattedText(humanTextStr[i+1].ToString());
                    drawingContext.DrawText(formattedText, new Point(textX + gwidth + (skipBarWidth * 3) + i * digitWidth + ((digitWidth - formattedText.Width) / 2), textY));
                }

                // The second group starts 47 modules after the first, that is, the first group's
                // 42 modules plus 5.
                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0 + gwidth + (skipBarWidth * 3) + (skipBarWidth * 47) - 1, textY, skipBarWidth * 42, textHeight));

                for (i = 0; i < 6; i++)
                {
                    InitFormattedText(humanTextStr[i+7].ToString());
                    drawingContext.DrawText(formattedText, new Point(textX + gwidth + (skipBarWidth * 3) + skipBarWidth * 47 + i * digitWidth + ((digitWidth - formattedText.Width) / 2), textY));
                }
            }
            else if (BarcodeType == Barcode.Barcodes.BarcodeEnum.UPCA)
            {
                // UPCA layout: the leading digit at the left, 5 digits after a 10-module offset in
                // 7-module cells, 5 more digits 40 modules later, and the last digit 85 modules
                // after the offset. humanTextStr needs at least 12 characters.
                InitFormattedText(humanTextStr[0].ToString());
                gwidth = formattedText.Width;

                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0, textY, formattedText.Width, textHeight));
                drawingContext.DrawText(formattedText, new Point(textX, textY));

                double digitWidth = (skipBarWidth * 35) / 5;
                
                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0 + formattedText.Width + skipBarWidth * 10 + 2, textY, skipBarWidth * 35, textHeight));

                int k;
                for (k = 0; k < 5; k++)
                {
                    InitFormattedText(humanTextStr[k + 1].ToString());
                    drawingContext.DrawText(formattedText, new Point(textX + gwidth + (skipBarWidth * 10) + k * digitWidth + ((digitWidth - formattedText.Width) / 2), textY));
                }

                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0 + formattedText.Width + skipBarWidth * 10 + (skipBarWidth * 40) - 1, textY, skipBarWidth * 35, textHeight));

                for (k = 0; k < 5; k++)
                {
                    InitFormattedText(humanTextStr[k + 6].ToString());
                    drawingContext.DrawText(formattedText, new Point(textX + gwidth + (skipBarWidth * 10) + skipBarWidth * 40 + k * digitWidth + ((digitWidth - formattedText.Width) / 2), textY));
                }
                // This box's x and width use formattedText as measured for the last digit of the
                // second loop, because the twelfth character is measured only on the next line.
                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0 + formattedText.Width + skipBarWidth * 10 + skipBarWidth * 85 + 3, textY, formattedText.Width, textHeight));
                InitFormattedText(humanTextStr[11].ToString());
                drawingContext.DrawText(formattedText, new Point(textX + gwidth + (skipBarWidth * 10) + skipBarWidth * 85 +2, textY));
            }

            else if (BarcodeType == Barcode.Barcodes.BarcodeEnum.UPCE)
            {                                
                // UPCE layout: the leading digit, then 6 digits in 7-module cells after a 3-module
                // offset, then a trailing digit 48 modules later. humanTextStr needs at least 8
                // characters.
                InitFormattedText(humanTextStr[0].ToString());                
                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0, textY, formattedText.Width, textHeight));
                drawingContext.DrawText(formattedText, new Point(textX, textY));

                double digitWidth = (skipBarWidth * 42) / 6;
                
                drawingContext.DrawRectangle(backgroundBrush , new Pen(whiteBrush, 1), new Rect(0 + formattedText.Width + skipBarWidth * 3 + 2, textY, skipBarWidth * 42, textHeight));

                int i;
                for (i = 0; i < 6; i++)
                {
                    InitFormattedText(humanTextStr[i+1].ToString());
                    // The x offset adds formattedText.Width, which here is the width of the digit
                    // just measured rather than a saved leading-digit width.
                    drawingContext.DrawText(formattedText, new Point(textX + formattedText.Width + skipBarWidth * 3 + i * digitWidth + ((digitWidth - formattedText.Width) / 2), textY));
                }
                
                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0 + formattedText.Width + skipBarWidth * 3 + skipBarWidth * 48 + 2, textY, formattedText.Width, textHeight));
                InitFormattedText(humanTextStr[7].ToString());
                drawingContext.DrawText(formattedText, new Point(textX + formattedText.Width + skipBarWidth * 3 + skipBarWidth * 48 + 4, textY));
            }
            else if (BarcodeType == Barcode.Barcodes.BarcodeEnum.EAN8)
            {                
                // EAN8 has no leading digit: two groups of 4 digits in 28-module boxes, at 3
                // modules and at 3 + 33 modules from the left. humanTextStr needs at least 8
                // characters.
                double digitWidth = (skipBarWidth * 28) / 4;
                
                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0 + skipBarWidth * 3 + 1, textY, skipBarWidth * 28, textHeight));

                int i;
                for (i = 0; i < 4; i++)
                {
                    InitFormattedText(humanTextStr[i].ToString());
                    drawingContext.DrawText(formattedText, new Point(textX + skipBarWidth * 3 + i * digitWidth + ((digitWidth - formattedText.Width) / 2), textY));
                }

                // The second box starts 33 modules after the first group's start, so its 28
                // modules plus 5.
                drawingContext.DrawRectangle(backgroundBrush, new Pen(whiteBrush, 1), new Rect(0 + skipBarWidth * 3 + skipBarWidth * 33 - 1, textY, skipBarWidth * 28, textHeight));

                for (i = 0; i < 4; i++)
                {
                    InitFormattedText(humanTextStr[i + 4].ToString());
                    drawingContext.DrawText(formattedText, new Point(textX + skipBarWidth * 3 + skipBarWidth * 33 + i * digitWidth + ((digitWidth - formattedText.Width) / 2), textY));
                }

            }
        }
    }
}
