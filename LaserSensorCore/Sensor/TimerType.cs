namespace LaserSensorCore.Sensor
{
    /// <summary>
    /// The two polling timers of SensorClass: measured data or profile.
    /// </summary>
    public enum TimerType
    {
        MAIN_TIMER,
        PROFILE_TIMER
    }
}
