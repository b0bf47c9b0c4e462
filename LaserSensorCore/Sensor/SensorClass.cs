using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Timers;
using LaserSensorCore.Connections;

namespace LaserSensorCore.Sensor
{
    /// <summary>
    /// Talks to the sensor over a serial port or TCP: sends one-byte requests, reads the answers and
    /// polls measured data or the profile on two timers.
    /// </summary>
    public class SensorClass
    {
        /// <summary>
        /// Read timeout of the connection in ms
        /// </summary>
        private static int READ_TIMEOUT = 1000;

        private ConnectionData m_connectionData;
        private SerialPort m_serialPort;
        private TcpClient m_tcpClient;
        private Stream m_stream;
        /// <summary>
        /// Held around each write-then-read, so requests from the timers and the caller never
        /// interleave
        /// </summary>
        private object m_lock = new object();
        private Timer m_mainTimer;
        private Timer m_profileTimer;
        private int m_signalLength;
        private int m_dataLength;

        public delegate void MeasuredDataRecieveHandler(SensorDataFormat _data);

        public event MeasuredDataRecieveHandler OnMeasuredDataRecieve;

        public delegate void ProfileRecieveHandler(byte[] _profile);

        public event ProfileRecieveHandler OnProfileRecieve;

        public SensorClass(ConnectionData _connectionData) {
            m_connectionData = _connectionData;
            m_mainTimer = new Timer();
            m_mainTimer.Elapsed += new ElapsedEventHandler(m_mainTimer_Elapsed);
            m_profileTimer = new Timer();
            m_profileTimer.Elapsed += new ElapsedEventHandler(m_profileTimer_Elapsed);
        }

        /// <summary>
        /// Opens the connection; with _identify the sensor must answer the identify request, or the
        /// connection is closed again and the error thrown.
        /// </summary>
        public void Connect(bool _identify) {
            if (m_connectionData.Type == ConnectionType.COM) {
                m_serialPort = new SerialPort(m_connectionData.Address, m_connectionData.Number);
                m_serialPort.ReadTimeout = READ_TIMEOUT;
                m_serialPort.Open();
                m_stream = m_serialPort.BaseStream;
            }
            else {
                m_tcpClient = new TcpClient();
                m_tcpClient.ReceiveTimeout = READ_TIMEOUT;
                m_tcpClient.Connect(m_connectionData.Address, m_connectionData.Number);
                m_stream = m_tcpClient.GetStream();
            }

            if (_identify) {
                try {
                    if (request('I', 1)[0] != 'I') {
                        throw new IOException("The sensor did not identify itself");
                    }
                }
                catch {
                    close();
                    throw;
                }
            }
        }

        public void Disconnect() {
            stopTimer();
            close();
        }

        private void close() {
            if (m_serialPort != null) {
                m_serialPort.Close();
            }
            if (m_tcpClient != null) {
                m_tcpClient.Close();
            }
        }

        public void set_Mode(int _modeNumber) {
            lock (m_lock) {
                m_stream.Write(new byte[] { (byte)'M', (byte)_modeNumber }, 0, 2);
            }
        }

        /// <summary>
        /// Sends a one-byte request and reads an answer of _length bytes.
        /// </summary>
        private byte[] request(char _command, int _length) {
            lock (m_lock) {
                m_stream.WriteByte((byte)_command);
                byte[] answer = new byte[_length];
                int read = 0;
                while (read < _length) {
                    int count = m_stream.Read(answer, read, _length - read);
                    if (count == 0) {
                        throw new EndOfStreamException("The sensor closed the connection");
                    }
                    read += count;
                }
                return answer;
            }
        }

        /// <summary>
        /// Profile length in bytes
        /// </summary>
        public int SignalLength {
            get { return m_signalLength; }
            set { m_signalLength = value; }
        }

        /// <summary>
        /// Data answer length in bytes
        /// </summary>
        public int DataLength {
            get { return m_dataLength; }
            set { m_dataLength = value; }
        }

        public int MainTimerInterval {
            get { return (int)m_mainTimer.Interval; }
            set { m_mainTimer.Interval = value; }
        }

        public int ProfileTImerInterval {
            get { return (int)m_profileTimer.Interval; }
            set { m_profileTimer.Interval = value; }
        }

        /// <summary>
        /// Threshold profile read from the sensor, SignalLength bytes
        /// </summary>
        public byte[] THRProfileX {
            get { return request('T', m_signalLength); }
        }

        public void startTimer(TimerType _timer) {
            if (_timer == TimerType.MAIN_TIMER) {
                m_profileTimer.Stop();
                m_mainTimer.Start();
            }
            else {
                m_mainTimer.Stop();
                m_profileTimer.Start();
            }
        }

        public void stopTimer() {
            m_mainTimer.Stop();
            m_profileTimer.Stop();
        }

        void m_mainTimer_Elapsed(object sender, ElapsedEventArgs e) {
            SensorDataFormat data = new SensorDataFormat(request('D', m_dataLength));
            if (OnMeasuredDataRecieve != null) {
                OnMeasuredDataRecieve(data);
            }
        }

        void m_profileTimer_Elapsed(object sender, ElapsedEventArgs e) {
            byte[] profile = request('P', m_signalLength);
            if (OnProfileRecieve != null) {
                OnProfileRecieve(profile);
            }
        }
    }
}
