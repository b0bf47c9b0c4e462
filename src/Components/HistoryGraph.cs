/*
 * Draws a rolling line chart of integer samples over a faint grid, sized from the control's
 * explicit Width and Height. drawValues clears all children, adds the grid through drawBasicLines,
 * then builds a line for the samples and a gradient-filled area beneath it, with the newest sample
 * at the right edge. HistoryLength and MaxValue must be set before drawValues, because they fix
 * the horizontal and vertical scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace MicroStudioF.Components
{
    class HistoryGraph : Grid
    {
        private int LINE_THICKNESS = 1;

        private int m_historyLength;
        private int m_maxValue;
        private LinearGradientBrush m_gradientBrush;

        public HistoryGraph() {

            // The gradient runs vertically, from the top of the filled area (offset 0) to its
            // bottom (offset 1).
            m_gradientBrush = new LinearGradientBrush();
            m_gradientBrush.StartPoint = new Point(0.5, 0);
            m_gradientBrush.EndPoint = new Point(0.5, 1);
            m_gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 131, 201), 0));
            m_gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 1, 66, 177), 1));
        }

        public int HistoryLength {
            get { return m_historyLength; }
            set { m_historyLength = value; }
        }

        public int MaxValue {
            get { return m_maxValue; }
            set { m_maxValue = value; }
        }

        public void resetGraph() {
            this.Children.Clear();
            drawBasicLines();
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

        public void drawBasicLines() {

            int HORIZONTAL_DIVISION = 3;
            int VERTICAL_DIVISION = 3;

            // Scales the spacing so the outer lines sit inside the control: with Width 300, x runs
            // from 1 at i = 0 to 300 × 298/300 + 1 = 299 at i = 3, so the 1-pixel stroke stays
            // visible at both edges; three divisions give four lines each way.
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

        public void drawValues(Queue<Int32> _values) {
            try {
                this.Children.Clear();
                drawBasicLines();


                double heightRatio = (this.Height - 2) / m_maxValue;
                // Samples are Width / (HistoryLength - 3) apart: with Width 300 and HistoryLength
                // 13, the points are 30 pixels apart.
                double widthRatio = this.Width / (m_historyLength - 3);

                //draw a polyline
                System.Windows.Shapes.Polyline polyLine = new System.Windows.Shapes.Polyline();
                polyLine.Stroke = System.Windows.Media.Brushes.White;
                polyLine.StrokeThickness = 2;

                //draw a polygon
                System.Windows.Shapes.Polyline polyGround = new System.Windows.Shapes.Polyline();
                polyGround.Stroke = System.Windows.Media.Brushes.Transparent;
                polyGround.StrokeThickness = 0;
                polyGround.Fill = m_gradientBrush;

                //initial values for polyLine
                PointCollection polyLine_points = new PointCollection();
                double actualX = 0;

                //initial values for polyGround
                PointCollection polyGround_points = new PointCollection();
                // The fill outline starts at the bottom-right corner, and the Polyline's Fill
                // closes the shape from its last point back to this one.
                polyGround_points.Add(new Point(this.Width, this.Height));
                polyGround_points.Add(new Point(this.Width, 0));
                polyGround_points.Add(new Point(this.Width, this.Height));

                // Walks from the queue's tail, its newest element, down to index 1, placing each
                // point one step further left; ElementAt enumerates the queue for each index.
                for (int i = _values.Count - 1; i > 0; i--) {
                    polyLine_points.Add(new Point(this.Width - actualX, this.Height - 1 - (_values.ElementAt(i)) * heightRatio));
                    // The fill edge sits 1 pixel below the line for the same sample.
                    polyGround_points.Add(new Point(this.Width - actualX, this.Height - (_values.ElementAt(i)) * heightRatio));

                    actualX = actualX + widthRatio;
                }

                // Drops from the last plotted x to the bottom, then runs along the bottom to the
                // left edge, so the area under the curve is closed.
                polyGround_points.Add(new Point(this.Width - actualX, this.Height));
                polyGround_points.Add(new Point(0, this.Height));

                polyLine.Points = polyLine_points;
                polyGround.Points = polyGround_points;

                // The shapes are added after the grid so they draw over it; if reading the queue
                // throws an InvalidOperationException, only the grid remains, because these lines
                // are never reached.
                this.Children.Add(polyLine);
                this.Children.Add(polyGround);

            }
            catch (InvalidOperationException) { }
        }
    }
}
