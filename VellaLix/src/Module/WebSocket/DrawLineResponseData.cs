using System.Collections.Generic;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// A piece of a line drawn on a whiteboard or an annotation: the drawer (id) and the line's number (seq) name the
    /// line; cid, on its last piece, is the drawer's id of the line, which the receiver acknowledges.
    /// </summary>
    public class DrawLineResponseData
    {
        public string id { get; set; }
        public int seq { get; set; }
        public string cid { get; set; }
        public List<WhiteboardPoint> p { get; set; }
    }
}
