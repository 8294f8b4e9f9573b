namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// One point of a drawn line, on the 0..10000 scale of the shared area. A point that sets the line's colour (c,
    /// "#rrggbbaa") and width (w) starts it; w = 0 ends it.
    /// </summary>
    public class WhiteboardPoint
    {
        public double x { get; set; }
        public double y { get; set; }
        public string c { get; set; }
        public int? w { get; set; }
    }
}
