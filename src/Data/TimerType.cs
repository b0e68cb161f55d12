namespace JALNERO.Data
{
    /// <summary>
    /// Clock type of a mission timer. Countdown runs from the timer's seconds down to zero on the
    /// mission clock.
    /// </summary>
    public enum TimerType
    {
        Countdown
    }
}
