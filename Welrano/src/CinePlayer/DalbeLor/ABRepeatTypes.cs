namespace Welrano.CinePlayer.DalbeLor
{
    /// <summary>The seek bar's markers: the A (Start) and B (End) repeat points and the playhead.</summary>
    public enum ButtonID
    {
        Start,
        End,
        Current
    }

    /// <summary>A click on the bar; the value is the playhead's new time.</summary>
    public delegate void ClickToDelegate(double value);
    public delegate void DraggingDelegate(double value);
    public delegate void EndDelegate();
    public delegate void DragStartedDelegate(double value);
    public delegate void DragOverDelegate(ButtonID button, double value);
    public delegate void ResizeDelegate();
}
