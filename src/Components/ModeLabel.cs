/*
 * Shows one mode's long name in a label that is white when active and gray when passive. A left
 * mouse press anywhere on its area is reported through OnModeClick with the mode's number. Setting
 * ActiveMode stores the mode and updates the text at once.
 */
using System.Windows.Controls;
using System.Windows.Media;
using LaserSensorCore.Sensor;
using System.Windows.Input;
using System.Windows;

namespace MicroStudioF.Components
{
    class ModeLabel : Grid
    {
        private Mode m_mode;
        private Label m_label;
        private Brush m_activeBrush;

        public delegate void ModeClickHandler(ModeLabel sender, int _modeNumber);

        private SolidColorBrush m_brushNotActive = new SolidColorBrush(Color.FromArgb(255, 90, 90, 90));
        private SolidColorBrush m_brushActiveBackground = new SolidColorBrush(Color.FromArgb(30, 255, 255, 255));

        public event ModeClickHandler OnModeClick;

        public ModeLabel() {
            m_label = new Label();
            m_label.Foreground = m_brushNotActive;
            m_label.VerticalContentAlignment = VerticalAlignment.Center;
            Thickness margin = m_label.Margin;
            margin.Left = 20;
            m_label.Margin = margin;
            this.Children.Add(m_label);

            // A transparent background, unlike none, makes the whole grid area respond to the
            // mouse, not just the text.
            this.Background = Brushes.Transparent;
            // Registered on this grid alone; a press on the label tunnels through it, so
            // OnModeClick fires once.
            this.PreviewMouseLeftButtonDown += ModeLabel_PreviewMouseLeftButtonDown;
        }

        public void setActive() {
            m_label.Foreground = Brushes.White;
        }

        public void setPassive() {
            m_label.Foreground = m_brushNotActive;
        }

        void ModeLabel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // ActiveMode must be set and an OnModeClick handler attached before a click, since
            // both are used here without null checks.
            this.OnModeClick(this, m_mode.ModeNumber);
        }

        public void setMode() {
            m_label.Content = m_mode.LongName;
        }

        public double FontSize {
            get { return m_label.FontSize; }
            set { m_label.FontSize = value; }
        }

        public Mode ActiveMode {
            get { return m_mode; }
            set {
                // The text is refreshed from the new mode's LongName, so assigning a null mode
                // throws here.
                m_mode = value;
                setMode();
            }
        }
    }
}
