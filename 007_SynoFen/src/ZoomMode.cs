namespace SynoFen
{
    /*
    The zoom mode, which can control whether only the x, only the y, or both are zoomed when a zoom operation is performed.
    */
    public enum ZoomMode { XY, X, Y };
}
