// Stand-in for the line-scan laser sensor device: it answers the sensor's wire protocol from the
// state it holds, so that LaserSensorCore and the program can run without the real sensor.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SensorDevice
{
    /// <summary>
    /// The sensor's state and its answers: 'I' identify, 'M' and a mode number, 'D' data, 'P'
    /// profile, 'T' threshold.
    /// </summary>
    public class SensorDevice
    {
        /// <summary>
        /// Measured pixels a profile point, so a value at the edge matches the profile
        /// </summary>
        private static int PIXELS_A_POINT = 16;

        private int m_mode;
        private int m_measuredValue;
        private bool m_objectSeen;
        private byte[] m_profile;
        private byte[] m_threshold;
        private int m_dataBytes;

        public SensorDevice(int _signalBytes = 256, int _dataBytes = 3) {
            m_dataBytes = _dataBytes;
            m_profile = new byte[_signalBytes];
            m_threshold = new byte[_signalBytes];
            for (int i = 0; i < _signalBytes; i++) {
                // Flat across the middle, high at both ends
                m_threshold[i] = (byte)(i < 8 || i >= _signalBytes - 8 ? 255 : 128);
            }
            moveEdge(_signalBytes / 2);
        }

        public int Mode {
            get { return m_mode; }
        }

        public int MeasuredValue {
            get { return m_measuredValue; }
            set { m_measuredValue = value; }
        }

        public bool ObjectSeen {
            get { return m_objectSeen; }
            set { m_objectSeen = value; }
        }

        public byte[] Profile {
            get { return m_profile; }
        }

        public byte[] Threshold {
            get { return m_threshold; }
        }

        /// <summary>
        /// Puts the object's edge at profile point _edge: bright up to it, dark after it, and the
        /// measured value at the same place.
        /// </summary>
        public void moveEdge(int _edge) {
            byte[] profile = new byte[m_profile.Length];
            for (int i = 0; i < profile.Length; i++) {
                profile[i] = (byte)(i < _edge ? 220 : 20);
            }
            m_profile = profile;
            m_measuredValue = _edge * PIXELS_A_POINT;
            m_objectSeen = _edge > 0 && _edge < profile.Length;
        }

        /// <summary>
        /// Listens on 127.0.0.1 and serves each client on its own thread; returns the port, which
        /// the system picks when _port is 0.
        /// </summary>
        public int listen(int _port) {
            TcpListener listener = new TcpListener(IPAddress.Loopback, _port);
            listener.Start();
            startThread(delegate () {
                while (true) {
                    TcpClient client = listener.AcceptTcpClient();
                    startThread(delegate () { serve(client.GetStream()); });
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public static void startThread(ThreadStart _start) {
            Thread thread = new Thread(_start);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Answers requests on _stream until it ends or fails.
        /// </summary>
        public void serve(Stream _stream) {
            try {
                int command;
                while ((command = _stream.ReadByte()) >= 0) {
                    switch ((char)command) {
                        case 'I':
                            _stream.WriteByte((byte)'I');
                            break;
                        case 'M':
                            m_mode = _stream.ReadByte();
                            break;
                        case 'D':
                            byte[] data = new byte[m_dataBytes];
                            int value = m_measuredValue;
                            for (int i = m_dataBytes - 2; i >= 0; i--) {
                                data[i] = (byte)value;
                                value >>= 8;
                            }
                            data[m_dataBytes - 1] = (byte)(m_objectSeen ? 1 : 0);
                            _stream.Write(data, 0, data.Length);
                            break;
                        case 'P':
                            _stream.Write(m_profile, 0, m_profile.Length);
                            break;
                        case 'T':
                            _stream.Write(m_threshold, 0, m_threshold.Length);
                            break;
                    }
                    _stream.Flush();
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }
    }
}
