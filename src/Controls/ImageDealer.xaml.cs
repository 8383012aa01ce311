/*
 * Lets the user pick a square part of a bitmap, with every position in image pixels: the image
 * grid is sized to the bitmap's pixel size, and the crop rectangle is drawn from the area model. A
 * left press on the canvas decides by position whether the drag moves the area or resizes it from
 * the lower right grip, and captures the mouse. Each move updates the area and redraws the
 * rectangle. The release clears the drag state and raises the crop event once. Setting BitSource
 * resets the area and raises the event right away.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace TelroNor.Controls
{
    /// <summary>
    /// ImageDealer.xaml 的交互逻辑: shows BitSource with a square crop area that is moved by
    /// dragging inside it and resized from its lower right corner; each finished drag raises
    /// OnCutImaging with the cropped BitmapSource as OriginalSource.
    /// </summary>
    public partial class ImageDealer : UserControl
    {
        /// <summary>
        /// The event bubbles, so a parent element can handle it as well.
        /// </summary>
        public static readonly RoutedEvent OnCutImagingEvent = EventManager.RegisterRoutedEvent(
            "OnCutImaging", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageDealer));

        private BitmapSource bitSource;
        //裁剪区域（图片像素坐标）
        private RectangleAreaModel area = new RectangleAreaModel();
        /// <summary>
        /// The drag state: action tells whether the press began a move or a resize, location tells
        /// which corner is held, and lastPoint holds the previous pointer position on the canvas.
        /// </summary>
        private MouseActionEx action = MouseActionEx.None;
        private MouseLocationEnum location = MouseLocationEnum.None;
        private Point lastPoint;

        public ImageDealer()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler OnCutImaging
        {
            add { AddHandler(OnCutImagingEvent, value); }
            remove { RemoveHandler(OnCutImagingEvent, value); }
        }

        /// <summary>
        /// 待裁剪图片; setting it centres the largest square on it and reports that first crop.
        /// </summary>
        public BitmapSource BitSource
        {
            get { return bitSource; }
            set
            {
                bitSource = value;
                imgSource.Source = value;
                // The grid is sized in pixels, the same unit the area is kept in.
                gridImage.Width = value.PixelWidth;
                gridImage.Height = value.PixelHeight;
                // For a 400×300 image the side is 300, X is 50 and Y is 0.
                double side = Math.Min(value.PixelWidth, value.PixelHeight);
                area.Width = side;
                area.Height = side;
                area.X = (value.PixelWidth - side) / 2;
                area.Y = (value.PixelHeight - side) / 2;
                ShowArea();
                CutImage();
            }
        }

        private void ShowArea()
        {
            Canvas.SetLeft(rectArea, area.X);
            Canvas.SetTop(rectArea, area.Y);
            rectArea.Width = area.Width;
            rectArea.Height = area.Height;
            // The line is one pixel per 200 of image width, and at least 1; with integer division,
            // a 399-pixel-wide image still gets 1.
            rectArea.StrokeThickness = Math.Max(1, bitSource.PixelWidth / 200);
        }

        private void CutImage()
        {
            // The double area values are cut to whole pixels here.
            var cut = new CroppedBitmap(bitSource, new Int32Rect((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height));
            RaiseEvent(new RoutedEventArgs(OnCutImagingEvent, cut));
        }

        private void canvasArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses are ignored until a bitmap is set, since the tests below use the area and
            // the move handler uses bitSource's size.
            if (bitSource == null)
                return;
            Point p = e.GetPosition(canvasArea);
            // The grip at the lower right corner is a twelfth of the area, at least 8 pixels.
            double grip = Math.Max(8, area.Width / 12);
            // The corner test comes first, so a press near the corner resizes even when it is also
            // inside the area. For an area at 50,0 with side 300 the grip is 25, so x from 325 to
            // 375 with y from 275 to 325 starts a resize.
            if (p.X >= area.X + area.Width - grip && p.X <= area.X + area.Width + grip
                && p.Y >= area.Y + area.Height - grip && p.Y <= area.Y + area.Height + grip)
            {
                action = MouseActionEx.Drag;
                location = MouseLocationEnum.RightDown;
            }
            else if (p.X >= area.X && p.X <= area.X + area.Width && p.Y >= area.Y && p.Y <= area.Y + area.Height)
            {
                action = MouseActionEx.DragMove;
                location = MouseLocationEnum.None;
            }
            else
            {
                // A press outside both the area and the grip starts nothing, takes no capture and
                // leaves the event unhandled.
                return;
            }
            lastPoint = p;
            // Capture keeps the move and release events coming when the pointer leaves the canvas.
            canvasArea.CaptureMouse();
            e.Handled = true;
        }

        private void canvasArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (action == MouseActionEx.None)
                return;
            Point p = e.GetPosition(canvasArea);
            if (action == MouseActionEx.DragMove)
            {
                // The area moves by the pointer's step since the last event, clamped so it stays
                // in the image; with a 400-wide image and side 300, X stays between 0 and 100.
                area.X = Math.Max(0, Math.Min(bitSource.PixelWidth - area.Width, area.X + p.X - lastPoint.X));
                area.Y = Math.Max(0, Math.Min(bitSource.PixelHeight - area.Height, area.Y + p.Y - lastPoint.Y));
            }
            else if (location == MouseLocationEnum.RightDown)
            {
                // The area stays square and inside the image, and keeps at least 8 pixels.
                double side = Math.Min(p.X - area.X, p.Y - area.Y);
                // For an area at 50,0 in a 400×300 image with the pointer at 500,400, the side is
                // first min(450, 400) = 400, then min(400, 350, 300) = 300.
                side = Math.Min(side, Math.Min(bitSource.PixelWidth - area.X, bitSource.PixelHeight - area.Y));
                area.Width = area.Height = Math.Max(8, Math.Floor(side));
            }
            lastPoint = p;
            ShowArea();
        }

        private void canvasArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (action == MouseActionEx.None)
                return;
            action = MouseActionEx.None;
            location = MouseLocationEnum.None;
            canvasArea.ReleaseMouseCapture();
            // The crop is reported once on release, not on every move.
            CutImage();
        }
    }
}
