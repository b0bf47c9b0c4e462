namespace LaserSensorCore.Sensor
{
    /// <summary>
    /// One measuring mode of the sensor: the number sent with set_Mode and the name shown.
    /// </summary>
    public class Mode
    {
        private int m_modeNumber;
        private string m_longName;

        public Mode(int _modeNumber, string _longName) {
            m_modeNumber = _modeNumber;
            m_longName = _longName;
        }

        public int ModeNumber {
            get { return m_modeNumber; }
        }

        public string LongName {
            get { return m_longName; }
        }
    }
}
