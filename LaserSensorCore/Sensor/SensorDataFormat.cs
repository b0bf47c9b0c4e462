namespace LaserSensorCore.Sensor
{
    /// <summary>
    /// One data answer of the sensor: the measured value in pixels, big-endian in all but the last
    /// byte, and the last byte 1 when an object is seen.
    /// </summary>
    public class SensorDataFormat
    {
        private int m_measuredValueX;
        private bool m_objectVisibleX;

        internal SensorDataFormat(byte[] _answer) {
            for (int i = 0; i < _answer.Length - 1; i++) {
                m_measuredValueX = (m_measuredValueX << 8) | _answer[i];
            }
            m_objectVisibleX = _answer[_answer.Length - 1] == 1;
        }

        public int MeasuredValueX {
            get { return m_measuredValueX; }
        }

        public bool ObjectVisibleX {
            get { return m_objectVisibleX; }
        }
    }
}
