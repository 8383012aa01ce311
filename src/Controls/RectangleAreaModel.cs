/*
 * Plain mutable rectangle holder. X, Y, Width and Height are doubles with backing fields and no
 * validation, so negative sizes are stored as given, and no change is announced.
 */
namespace TelroNor.Controls
{
    public class RectangleAreaModel
    {
        private double x;

        public double X
        {
            get { return x; }
            set { x = value; }
        }
        private double y;

        public double Y
        {
            get { return y; }
            set { y = value; }
        }
        private double width;

        public double Width
        {
            get { return width; }
            set { width = value; }
        }
        private double height;

        public double Height
        {
            get { return height; }
            set { height = value; }
        }



    }
}
