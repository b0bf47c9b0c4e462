namespace MicroStudioF.Classes
{
    /// <summary>
    /// Display units of the measured value
    /// </summary>
    enum Units
    {
        Pixels,
        Milimeters,
        Inches
    }
}
