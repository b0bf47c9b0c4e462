/*
 * Lays out one clickable ModeLabel per mode and highlights the current one. processModes rebuilds
 * the labels from a mode list using ItemWIdth and FontSize, which must be set first, and
 * subscribes to each label's click. A click, or a call to setActiveMode, marks the matching label
 * active and the others passive; a click also raises OnModeChangerClick with the mode number.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using LaserSensorCore.Sensor;

namespace MicroStudioF.Components
{
    public class ModeChanger : Grid
    {
        private double m_itemWidth;
        private List<ModeLabel> m_modeLabels;
        private double m_fontSize;
        private Brush m_activeBrush;

        public delegate void ModeChangerClickHandler(int _modeNumber);

        public event ModeChangerClickHandler OnModeChangerClick;

        public ModeChanger() {
            this.Background = Brushes.Transparent;
            m_modeLabels = new List<ModeLabel>();
        }

        public void processModes(List<Mode> _modes) {
            this.Children.Clear();
            m_modeLabels.Clear();
            // Left margins start at ItemWIdth - Width and grow by 1.5 × ItemWIdth per label: with
            // Width 400 and ItemWIdth 100 they are -300, -150, 0 and 150.
            double offset = 0 - this.Width + m_itemWidth;
            foreach (Mode mode in _modes) {
                ModeLabel label = new ModeLabel();
                label.ActiveMode = mode;
                label.Margin = new Thickness(offset, 0, 0, 0);
                label.Height = this.Height;
                label.Width = m_itemWidth;
                label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                label.FontSize = m_fontSize;
                this.Children.Add(label);
                offset += m_itemWidth * 1.5;

                // The list is cleared above, so it holds only the labels of this call.
                m_modeLabels.Add(label);
            }

            // Handlers are attached only to the labels created by this call.
            foreach (ModeLabel label in m_modeLabels) {
                label.OnModeClick += new ModeLabel.ModeClickHandler(label_OnModeClick);
            }
        }

        public void setActiveMode(int _modeNumber) {
            foreach (ModeLabel label in m_modeLabels) {

                // Every label whose mode number matches is made active; if none match, all of them
                // end up passive.
                if (label.ActiveMode.ModeNumber == _modeNumber) {
                    label.setActive();
                }
                else {
                    label.setPassive();
                }
            }
        }

        void label_OnModeClick(ModeLabel sender, int _modeNumber) {
            foreach (ModeLabel label in m_modeLabels) {
                label.setPassive();
            }
            sender.setActive();
            // The event is raised without a null check, so a handler must be attached before any
            // label can be clicked.
            OnModeChangerClick(_modeNumber);
        }

        public double ItemWIdth {
            get { return m_itemWidth; }
            set { m_itemWidth = value; }
        }

        public double FontSize {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }
    }
}
