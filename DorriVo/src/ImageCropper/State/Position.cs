namespace NORVITRO.ImageCropper.State
{
    /// <summary>
    /// Place and size of the crop selection, in the coordinates of the cropped element.
    /// </summary>
    struct Position
    {
        public Position(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; }

        public double Top { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
