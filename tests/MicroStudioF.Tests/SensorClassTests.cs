/*
 * Integration tests that run SensorClass against a Device serving the sensor protocol, over a
 * socat pseudo-terminal pair and over loopback TCP. Each test starts the device serving, connects
 * a SensorClass and sets its signal and data lengths. It then drives the main or profile timer and
 * collects the raised events in blocking collections. waitFor takes from those collections with a
 * timeout, so a silent connection fails the test instead of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LaserSensorCore.Connections;
using LaserSensorCore.Sensor;
using Xunit;
using Device = SensorDevice.SensorDevice;

namespace MicroStudioF.Tests
{
    /// <summary>
    /// SensorClass against the sensor stand-in, over a socat pseudo-terminal pair and over TCP.
    /// </summary>
    public class SensorClassTests
    {
        private static SensorClass connectTcp(Device _device) {
            // The lengths set below match the 256-byte signal and 3 data bytes of Default.xml, and
            // are set after Connect, as in the serial test.
            SensorClass sensor = new SensorClass(new ConnectionData(ConnectionType.ETH, "127.0.0.1", _device.listen(0)));
            sensor.Connect(true);
            sensor.SignalLength = 256;
            sensor.DataLength = 3;
            return sensor;
        }

        private static T waitFor<T>(BlockingCollection<T> _received, Predicate<T> _match) {
            T item;
            do {
                // Each take waits up to 5000 ms and non-matching items are discarded. The whole
                // wait can therefore exceed 5 s while items keep arriving without matching.
                Assert.True(_received.TryTake(out item, 5000), "nothing received");
            } while (!_match(item));
            return item;
        }

        [Fact]
        public void SerialSensorSetsModeReadsThresholdAndPollsData() {
            string dir = Directory.CreateTempSubdirectory().FullName;
            // raw,echo=0 keeps the pseudo-terminals from altering or echoing bytes. The device end
            // and the host end are links in the temporary folder.
            Process socat = Process.Start("socat", $"pty,raw,echo=0,link={dir}/device pty,raw,echo=0,link={dir}/host");
            try {
                // Waits up to 5 s for both links. If they never appear, opening the port below
                // fails.
                SpinWait.SpinUntil(() => File.Exists(dir + "/device") && File.Exists(dir + "/host"), 5000);
                Device device = new Device();
                SerialPort devicePort = new SerialPort(dir + "/device", 115200);
                devicePort.Open();
                // The device answers on its own thread while the test drives the host end.
                Device.startThread(delegate () { device.serve(devicePort.BaseStream); });

                SensorClass sensor = new SensorClass(new ConnectionData(ConnectionType.COM, dir + "/host", 115200));
                sensor.Connect(true);
                sensor.set_Mode(2);
                sensor.SignalLength = 256;
                sensor.DataLength = 3;
                // Requests are answered in order, so the mode has arrived once the threshold has.
                Assert.Equal(device.Threshold, sensor.THRProfileX);
                Assert.Equal(2, device.Mode);

                BlockingCollection<SensorDataFormat> received = new BlockingCollection<SensorDataFormat>();
                sensor.OnMeasuredDataRecieve += received.Add;
                sensor.MainTimerInterval = 20;
                // Set before the timer starts, so even the first polled frame carries these
                // values.
                device.MeasuredValue = 0x1234;
                device.ObjectSeen = true;
                sensor.startTimer(TimerType.MAIN_TIMER);
                SensorDataFormat seen = waitFor(received, d => true);
                Assert.Equal(0x1234, seen.MeasuredValueX);
                Assert.True(seen.ObjectVisibleX);

                device.ObjectSeen = false;
                device.MeasuredValue = 99;
                waitFor(received, d => d.MeasuredValueX == 99);
                // ObjectSeen is cleared before the value changes, so the frame after the first one
                // showing 99 must report the object as not visible.
                Assert.False(waitFor(received, d => true).ObjectVisibleX);
                sensor.Disconnect();
                devicePort.Close();
            }
            finally {
                // Runs even when the test fails, so socat is stopped and its pseudo-terminals are
                // removed.
                socat.Kill();
                socat.WaitForExit();
            }
        }

        [Fact]
        public void EthernetSensorPollsProfileUntilMainTimerAndStopsAfterDisconnect() {
            Device device = new Device();
            device.moveEdge(100);
            SensorClass sensor = connectTcp(device);
            sensor.MainTimerInterval = 20;
            sensor.ProfileTImerInterval = 20;
            BlockingCollection<byte[]> profiles = new BlockingCollection<byte[]>();
            BlockingCollection<SensorDataFormat> data = new BlockingCollection<SensorDataFormat>();
            sensor.OnProfileRecieve += profiles.Add;
            sensor.OnMeasuredDataRecieve += data.Add;

            sensor.startTimer(TimerType.PROFILE_TIMER);
            // After moveEdge(100), the polled profile must equal the device's current profile byte
            // for byte.
            Assert.Equal(device.Profile, waitFor(profiles, p => true));

            sensor.startTimer(TimerType.MAIN_TIMER);
            waitFor(data, d => true);
            waitFor(data, d => true);
            // Starting the main timer is expected to stop profile polling. After the drain, 200 ms
            // covers ten 20 ms intervals with no new profile.
            while (profiles.TryTake(out _)) { }
            Thread.Sleep(200);
            Assert.Empty(profiles);
            Assert.NotEmpty(data);

            sensor.stopTimer();
            sensor.Disconnect();
            // Lets frames already in flight arrive before the drain. The 300 ms after it must then
            // bring none.
            Thread.Sleep(200);
            while (data.TryTake(out _)) { }
            Thread.Sleep(300);
            Assert.Empty(data);
            Assert.Empty(profiles);
        }

        [Fact]
        public void ConnectThrowsWhenNothingAnswersAndANewSensorThenConnects() {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The connection is accepted but never answered, so Connect gets no reply and is
            // expected to throw an IOException or a subclass of it.
            silent.AcceptTcpClientAsync();
            SensorClass sensor = new SensorClass(new ConnectionData(ConnectionType.ETH, "127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port));
            Assert.ThrowsAny<IOException>(() => sensor.Connect(true));
            silent.Stop();

            Device device = new Device();
            // A new SensorClass on a working device connects and reads its threshold after the
            // failed attempt above.
            Assert.Equal(device.Threshold, connectTcp(device).THRProfileX);
        }
    }
}
