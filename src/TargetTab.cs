namespace MicroStudioF
{
    /// <summary>
    /// Tab that a shift animation ends on
    /// </summary>
    enum TargetTab
    {
        Distance,
        Profile,
        Options
    }
}
