namespace GeneralServices
{
    /// <summary>
    /// delegate for position event
    /// </summary>
    public delegate void PositionEvent(object sender, PositionEventArgs e);
}
