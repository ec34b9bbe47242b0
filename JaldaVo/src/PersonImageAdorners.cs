/*
 * Adorner for an Image that draws a translucent green rectangle with a navy border over a region
 * given in source-image pixels, and places a 160 by 25 TextBox for a person's name just below it.
 * The region is kept in source coordinates and multiplied by scale factors from
 * CalculateEquivalentTextLocation. The constructor sets these from the image's current render
 * size; calling the method again with a new size rescales the marker on the next arrange and
 * render. The TextBox is the adorner's only visual and logical child.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Effects;

namespace JaldaVo
{
    class PersonImageAdorners: Adorner
    {
        /// <summary>
        /// Top-left corner and size of the marked region, in source-image pixels.
        /// </summary>
        private Point _location;
        private Size _size;

        // Text to display.
        private TextBox _tb;
        /// <summary>
        /// Created lazily on the first LogicalChildren request and holding only _tb.
        /// </summary>
        private ArrayList _logicalChildren;
        private Image _image;
        private double _horizPercent = 0;
        private double _vertPercent = 0;
        /// <summary>
        /// Render-to-source ratios; example: an 800-pixel-wide source rendered 400 wide gives 0.5.
        /// </summary>
        private double _xFact;
        private double _yFact;

        // Create the text box and add it to the 
        // visual tree.
        public PersonImageAdorners(UIElement adornedImage, Point location, Size size)
            : base(adornedImage)
        {
            // Set the location and size of the thing.
            this._location = location;
            this._size = size;

            _tb = new TextBox();
            _tb.Width = 160;
            _tb.Height = 25;

            // The adorned element must be an Image with a Source, because its RenderSize and
            // source size are read right away.
            _image = adornedImage as Image;
            Size renderSize = _image.RenderSize;
            _horizPercent = _location.X / renderSize.Width ;
            _vertPercent = _location.Y / renderSize.Height ;

            CalculateEquivalentTextLocation(_image.RenderSize);

            // Registering the TextBox as both a visual and a logical child lets it render and take
            // part in input and property inheritance.
            this.AddVisualChild(_tb);
            this.AddLogicalChild(_tb);
        }

        // calculate the scale factors between the rendered and the source image
        public Point CalculateEquivalentTextLocation(Size newSize)
        {
            // Returns the two factors packed into a Point, not a screen location.
            _xFact = newSize.Width / _image.Source.Width;
            _yFact = newSize.Height / _image.Source.Height;

            return new Point(_xFact, _yFact);
        }

        // Property which retrieves the text of the text box.
        public String PersonName
        {
            get
            {
                return _tb.Text;
            }
            set
            {
                _tb.Text = value;
            }
        }

        public void UpdateTextLocation(Point newLocation)
        {
             _tb.InvalidateArrange();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Place the tag below the marked area.
            Point textTopCornerLocation = new Point(_location.X * _xFact , _location.Y * _yFact + (_size.Height * _yFact) );

            _tb.Arrange(new Rect(textTopCornerLocation, new System.Windows.Size(160, 25)));
            return finalSize;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Some arbitrary drawing implements.
            SolidColorBrush renderBrush = new SolidColorBrush(Colors.Green);
            renderBrush.Opacity = 0.2;
            Pen renderPen = new Pen(new SolidColorBrush(Colors.Navy), 1.5);
            // With the same example, the rectangle drawn is (50, 25) with a width of 40 and a
            // height of 30.
            drawingContext.DrawRectangle(renderBrush, renderPen, new Rect(_location.X * _xFact,  _location.Y * _yFact , _size.Width * _xFact , _size.Height * _yFact));
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The adorner's desired size is the TextBox's own.
            _tb.Measure(constraint);
            return _tb.DesiredSize;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            // Only index 0 is valid, matching VisualChildrenCount.
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");

            return _tb;
        }
        protected override IEnumerator LogicalChildren
        {
            get
            {
                // Create a collection of the child controls.
                if (_logicalChildren == null)
                {
                    _logicalChildren = new ArrayList();
                    _logicalChildren.Add(_tb);
                }
                // Return an enumerator to this collection.
                return _logicalChildren.GetEnumerator();
            }
        }

    }
}
