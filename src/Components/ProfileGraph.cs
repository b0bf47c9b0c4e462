/*
 * Plots a byte profile against a threshold curve over a grid on a dark background. drawValues
 * draws the grid and the blue Threshold curve through drawThresholdValues, then adds the profile
 * as a white line, or in m_pausedColor when DrawRed is set. Both curves map 0 to the bottom and
 * 255 to the top and spread their samples across the full Width, so Threshold must be set before
 * drawValues.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace MicroStudioF.Components
{
    class ProfileGraph : Grid
    {
        private int LINE_THICKNESS = 1;
        private int MAX_VALUE = 255;
        private byte[] m_threshold;
        private bool m_drawRed;
        private SolidColorBrush m_pausedColor = new SolidColorBrush(Color.FromArgb(200, 191, 48, 48));

        public ProfileGraph() {
            this.Background = new SolidColorBrush(Color.FromArgb(255, 14, 14, 14));
        }

        private System.Windows.Shapes.Line drawBackLine_graphHistory(double _X1, double _Y1, double _X2, double _Y2) {
            return new System.Windows.Shapes.Line() {
                Stroke = System.Windows.Media.Brushes.White,
                Opacity = 0.25,
                StrokeThickness = LINE_THICKNESS,
                X1 = _X1,
                X2 = _X2,
                Y1 = _Y1,
                Y2 = _Y2
            };
        }

        public bool DrawRed {
            get { return m_drawRed; }
            set { m_drawRed = value; }
        }

        public byte[] Threshold {
            get { return m_threshold; }
            set { m_threshold = value; }
        }

        public void drawBasicLines() {

            // Four horizontal divisions give five horizontal lines, and three vertical divisions
            // give four vertical lines.
            int HORIZONTAL_DIVISION = 4;
            int VERTICAL_DIVISION = 3;

            // The spacing is scaled by (Width - 2) / Width so the outer lines land 1 pixel inside
            // each edge.
            double normalizedWidth = (this.Width - LINE_THICKNESS * 2) / this.Width;
            double normalizedHeight = (this.Height - LINE_THICKNESS * 2) / this.Height;

            //draw vertical lines
            for (int i = 0; i <= VERTICAL_DIVISION; i++) {
                double x = ((this.Width / VERTICAL_DIVISION) * i) * normalizedWidth + LINE_THICKNESS;
                this.Children.Add(drawBackLine_graphHistory(x, 0, x, this.Height));
            }

            //draw horizontal lines
            for (int i = 0; i <= HORIZONTAL_DIVISION; i++) {
                double y = ((this.Height / HORIZONTAL_DIVISION) * i) * normalizedHeight + LINE_THICKNESS;
                this.Children.Add(drawBackLine_graphHistory(0, y, this.Width, y));
            }
        }

        private void drawThresholdValues(byte[] _profile) {

            // This clears the children again, so when called from drawValues it replaces the grid
            // drawn there, and the grid appears only once.
            this.Children.Clear();
            drawBasicLines();

            // With Width 400 and 200 samples each step is 2 pixels; heightRatio maps a byte of 255
            // to y = 0 and a byte of 0 to y = Height.
            double widthRatio = this.Width / _profile.Length;
            double heightRatio = this.Height / MAX_VALUE;
            double actualX = 0;

            System.Windows.Shapes.Polyline polyLine = new System.Windows.Shapes.Polyline();
            polyLine.Stroke = System.Windows.Media.Brushes.DodgerBlue;
            polyLine.StrokeThickness = 1;

            PointCollection points = new PointCollection();

            for (int i = 0; i < _profile.Length; i++) {
                // Sample 0 is placed at the right edge and later samples move left, so on a
                // 400-wide graph the last of 200 samples lands at x = 2.
                points.Add(new Point(this.Width - actualX, this.Height - (_profile[i] * heightRatio)));
                actualX = actualX + widthRatio;
            }

            polyLine.Points = points;
            this.Children.Add(polyLine);
        }

        public void drawValues(byte[] _profile) {
            this.Children.Clear();
            drawBasicLines();
            // This reads m_threshold.Length, so Threshold must not be null; a threshold whose
            // length differs from the profile's is still stretched over the full width.
            drawThresholdValues(m_threshold);

            double widthRatio = this.Width / _profile.Length;
            double heightRatio = this.Height / MAX_VALUE;
            double actualX = 0;

            System.Windows.Shapes.Polyline polyLine = new System.Windows.Shapes.Polyline();
            if (m_drawRed == false) {
                polyLine.Stroke = System.Windows.Media.Brushes.White;
            }
            else {
                polyLine.Stroke = m_pausedColor;
            }
            polyLine.StrokeThickness = 1;

            PointCollection points = new PointCollection();

            for (int i = 0; i < _profile.Length; i++) {
                points.Add(new Point(this.Width - actualX, this.Height - (_profile[i] * heightRatio)));
                actualX = actualX + widthRatio;
            }

            polyLine.Points = points;
            // The profile is added last, so it draws above the threshold line.
            this.Children.Add(polyLine);

        }
    }
}
