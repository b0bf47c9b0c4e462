namespace MicroStudioF
{
    /// <summary>
    /// Direction of a shift animation
    /// </summary>
    enum AnimDirection
    {
        Left,
        Right
    }
}
