namespace LaserSensorCore.Connections
{
    /// <summary>
    /// Where the sensor is reached: for COM a port name and baud rate, for ETH an IP address and TCP
    /// port.
    /// </summary>
    public class ConnectionData
    {
        private ConnectionType m_type;
        private string m_address;
        private int m_number;

        public ConnectionData(ConnectionType _type, string _address, int _number) {
            m_type = _type;
            m_address = _address;
            m_number = _number;
        }

        internal ConnectionType Type {
            get { return m_type; }
        }

        /// <summary>
        /// Serial port name or IP address
        /// </summary>
        internal string Address {
            get { return m_address; }
        }

        /// <summary>
        /// Baud rate or TCP port
        /// </summary>
        internal int Number {
            get { return m_number; }
        }
    }
}
