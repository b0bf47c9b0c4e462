// Starts the sensor device stand-in: dotnet run --project stubs/SensorDevice -- <serial port name | TCP port number>
using System;
using System.IO.Ports;
using System.Threading;

namespace SensorDevice
{
    /// <summary>
    /// Serves one serial port, or a TCP port on 127.0.0.1, and moves the edge a step at a time so
    /// the measured value changes.
    /// </summary>
    static class Program
    {
        static void Main(string[] _args) {
            if (_args.Length != 1) {
                Console.Error.WriteLine("usage: SensorDevice <serial port name | TCP port number>");
                Environment.Exit(2);
            }

            SensorDevice device = new SensorDevice();
            int port;
            if (int.TryParse(_args[0], out port)) {
                device.listen(port);
                Console.WriteLine("Sensor stand-in listening on 127.0.0.1:" + port);
            }
            else {
                SerialPort serialPort = new SerialPort(_args[0], 115200);
                serialPort.Open();
                SensorDevice.startThread(delegate () { device.serve(serialPort.BaseStream); });
                Console.WriteLine("Sensor stand-in on " + _args[0]);
            }

            int edge = 0;
            while (true) {
                device.moveEdge(edge);
                edge = (edge + 1) % device.Profile.Length;
                Thread.Sleep(100);
            }
        }
    }
}
