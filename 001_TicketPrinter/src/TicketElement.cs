/*
 * Holds the settings for one element on a ticket canvas (size, position, stacking order, gradient,
 * text, border and image) in TicketElement, plus Img, which pairs a string with a WPF Image
 * control and a PageLayout. One TicketElement constructor fills in fixed defaults. The other
 * builds a new element from an existing one at a given position. It gives the new element its own
 * copies of the list properties but shares the same System.Drawing.Image objects. Only assigning
 * name raises dataChanged; no other property does.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Drawing;
using System.Windows;
using System.Drawing.Drawing2D;

namespace TicketPrinter
{
    /// <summary>
    /// Pairs a string value with a WPF Image control and the PageLayout it belongs to; the
    /// constructor leaves isChecked unset, so it starts false.
    /// </summary>
    public class Img
    {
        public Img(string value, System.Windows.Controls.Image img, PageLayout pagelayout)
        {
            Str = value;
            Image = img;
            layout = pagelayout;
        }
        public string Str { get; set; }
        public System.Windows.Controls.Image Image { get; set; }
        public bool isChecked { get; set; }
        public PageLayout layout { get; set; }
    }

    public class TicketElement
    {
        #region Canvas Properties

        /// <summary>
        /// Backing store for name; writing it directly skips the dataChanged notification.
        /// </summary>
        private string _name { get; set; }
        /// <summary>
        /// The setter raises dataChanged on every assignment, even when the new value equals the
        /// old one.
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnDataChanged(new EventArgs());
            }
        }
        public int height { get; set; }
        public int width { get; set; }
        public int xpos { get; set; }
        public int ypos { get; set; }
        public int zorder { get; set; }

        public string fieldBinding { get; set; }
        public System.Drawing.Color gradientColor1 { get; set; }
        public System.Drawing.Color gradientColor2 { get; set; }
        public LinearGradientMode gradientdirection { get; set; }
        public float gradientTransparency { get; set; }
        

        #endregion

        #region Text Properties
        public string textString { get; set; }
        public string textFont { get; set; }
        public int textSize { get; set; }
        public System.Drawing.Color textColor { get; set; }
        /// <summary>
        /// The default holds a single FontStyle.Regular entry.
        /// </summary>
        public List<System.Drawing.FontStyle> textStyle { get; set; }
        public RotateFlipType textRotation { get; set; }
        public float textTransparency { get; set; }
        public bool textWrap { get; set; }
        public string textVerticalAlignment { get; set; }
        public string textHorizontalAlignment { get; set; }
        public string colorSchemeBinding { get; set; }
        /// <summary>
        /// The defaults list all four sides in capitalised form ("Top", "Bottom", "Left", "Right"),
        /// while roundedCorners uses lower-case names.
        /// </summary>
        public List<string> boarderSides { get; set; }
        public int boarderThickness { get; set; }
        public System.Drawing.Color boarderColor { get; set; }
        public bool isIncrmental { get; set; }
        #endregion

        #region Image Properties
        /// <summary>
        /// The defaults list all four corners, but cornerRadius starts at 0.
        /// </summary>
        public List<string> roundedCorners { get; set; }
        public int cornerRadius { get; set; }
        public float gradientFocus { get; set; }
        public float gradientScale { get; set; }

        public string imageFile { get; set; }
        public bool useImageBinding { get; set; }
        /// <summary>
        /// Neither constructor loads rawimage or image, so both stay null on a new element; the
        /// copy constructor passes on whatever the source holds.
        /// </summary>
        public System.Drawing.Image rawimage { get; set; }
        public System.Drawing.Image image { get; set; }
        public RotateFlipType imageRotation { get; set; }
        public float imageTransparency { get; set; }
        public string imageVerticalAlignment { get; set; }
        public string imageHorizontalAlignment { get; set; }
        #endregion

        public event EventHandler dataChanged;
        /// <summary>
        /// Copies the delegate to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null to invoke.
        /// </summary>
        protected virtual void OnDataChanged(EventArgs e)
        {
            EventHandler handler = dataChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Starts at 200 wide by 100 high at (0,0). The name assignment raises dataChanged before
        /// any handler can be attached, so nothing is notified. imageRotation is not set and keeps
        /// the enum default RotateNoneFlipNone.
        /// </summary>
        public TicketElement(string Name)
        {
            name = Name;
            height = 100;
            width = 200;
            xpos = 0;
            ypos = 0;
            zorder = 0;

            textStyle = new List<System.Drawing.FontStyle>();
            textStyle.Add(System.Drawing.FontStyle.Regular);
            gradientColor1 = System.Drawing.Color.White;
            gradientColor2 = System.Drawing.Color.Silver;
            gradientdirection = LinearGradientMode.Horizontal;
            gradientTransparency = 1;
            fieldBinding = "";
            useImageBinding = false;
            imageFile = "";
            isIncrmental = false;
            

            textString = "SAMPLE TEXT";
            textFont = "Arial";
            textSize = 14;
            textColor = System.Drawing.Color.Black;
            textRotation = RotateFlipType.RotateNoneFlipNone;
            textHorizontalAlignment = "Center";
            textVerticalAlignment = "Center";
            textWrap = false;

            imageHorizontalAlignment = "Center";
            imageVerticalAlignment = "Center";
            textTransparency = 1;

            colorSchemeBinding = "";
            imageTransparency = 1;

            boarderSides = new List<string>();
            boarderSides.Add("Top");
            boarderSides.Add("Bottom");
            boarderSides.Add("Left");
            boarderSides.Add("Right");

            roundedCorners = new List<string>();
            roundedCorners.Add("topleft");
            roundedCorners.Add("topright");
            roundedCorners.Add("bottomleft");
            roundedCorners.Add("bottomright");

            cornerRadius = 0;
            gradientFocus = 0.5f;
            gradientScale = 0.5f;
            boarderColor = System.Drawing.Color.Black;
            boarderThickness = 3;

        }
 
        /// <summary>
        /// Builds an element from source with a new name and position. The new element has no
        /// dataChanged subscribers, because event handlers are not copied. textString is first set
        /// to source.name, then replaced by the later assignment of source.textString.
        /// </summary>
        public TicketElement(TicketElement source, string name, int x, int y)
        {
            // Uses this.name because the parameter name hides the property.
            this.name = name;
            textString = source.name;
            zorder = source.zorder;
            ypos = y;
            xpos = x;
            width = source.width;
            height = source.height;
            gradientTransparency = source.gradientTransparency;
            gradientdirection = source.gradientdirection;
            gradientColor1 = source.gradientColor1;
            gradientColor2 = source.gradientColor2;
            boarderColor = source.boarderColor;
            textWrap = source.textWrap;
            // New lists are created so that adding or removing sides, styles or corners on the
            // copy does not change the source.
            boarderSides = new List<string>(source.boarderSides);
            colorSchemeBinding = source.colorSchemeBinding;
            fieldBinding = source.fieldBinding;
            // image and rawimage are reference assignments, so the copy and the source point at
            // the same bitmap objects.
            image = source.image;
            imageFile = source.imageFile;
            imageHorizontalAlignment = source.imageHorizontalAlignment;
            imageRotation = source.imageRotation;
            imageTransparency = source.imageTransparency;
            imageVerticalAlignment = source.imageVerticalAlignment;
            isIncrmental = source.isIncrmental;
            rawimage = source.rawimage;
            textColor = source.textColor;
            textFont = source.textFont;
            textHorizontalAlignment = source.textHorizontalAlignment;
            textRotation = source.textRotation;
            textSize = source.textSize;
            textString = source.textString;
            textStyle = new List<System.Drawing.FontStyle>(source.textStyle);
            textTransparency = source.textTransparency;
            textVerticalAlignment = source.textVerticalAlignment;
            useImageBinding = source.useImageBinding;
            boarderThickness = source.boarderThickness;
            boarderSides = new List<string>(source.boarderSides);
            roundedCorners = new List<string>(source.roundedCorners);
            cornerRadius = source.cornerRadius;
            gradientFocus = source.gradientFocus;
            gradientScale = source.gradientScale;

        }
    }
}
