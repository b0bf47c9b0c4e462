namespace LaserSensorCore.Connections
{
    /// <summary>
    /// How the sensor is reached: COM is a serial port, ETH a TCP connection.
    /// </summary>
    public enum ConnectionType
    {
        COM,
        ETH
    }
}
