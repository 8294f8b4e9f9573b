using log4net;
using NemoClient.ViewModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using VellaLix.Module.WebSocket;
using VellaLix.Service;

namespace NemoClient.View
{
    /// <summary>
    /// The shared whiteboard of a call. Lines drawn by others arrive point by point and are drawn
    /// once a line ends (a point of width 0); the user's own strokes are sent as drawing lines.
    /// The canvas uses the 1000 x 1000 reference of the line points.
    /// </summary>
    public partial class WhiteboardWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(WhiteboardWindow).Name);
        private const double ReferenceSize = 1000;

        private List<WhiteboardPoint> mReceivingPoints = new List<WhiteboardPoint>();
        private string mLineColor = "#181818ff";
        private int mLineWidth = 3;

        public WhiteboardWindow()
        {
            InitializeComponent();
            mInkCanvas.DefaultDrawingAttributes.Color = Colors.Black;
            mInkCanvas.DefaultDrawingAttributes.Width = mLineWidth;
            mInkCanvas.DefaultDrawingAttributes.Height = mLineWidth;
        }

        /// <summary>
        /// A newly opened whiteboard starts empty, in the proportions the server gives.
        /// </summary>
        public void Reset(int width, int height)
        {
            log.Info("whiteboard reset " + width + "x" + height);
            mInkCanvas.Strokes.Clear();
            mReceivingPoints.Clear();
            if (width > 0 && height > 0)
            {
                mInkCanvas.Height = ReferenceSize * height / width;
            }
        }

        public void onWhiteboardAllLinesCleared()
        {
            mInkCanvas.Strokes.Clear();
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            if (data?.p == null)
            {
                return;
            }
            mReceivingPoints.AddRange(data.p);
            if (mReceivingPoints.Count == 0 || !(mReceivingPoints.Last().w is 0))
            {
                return;
            }
            // The points that carry a color and a width define the line.
            foreach (WhiteboardPoint point in mReceivingPoints.Where(p => p.c != null && p.w > 0))
            {
                mLineColor = point.c;
                mLineWidth = point.w.Value;
            }
            StylusPointCollection points = new StylusPointCollection(
                mReceivingPoints.Select(p => new StylusPoint(p.x, p.y * mInkCanvas.Height / ReferenceSize)));
            mReceivingPoints.Clear();
            if (mLineColor.Replace("0", "") == "#")
            {
                // The eraser is a line in the background color: it removes what it crosses.
                StrokeCollection remaining = new StrokeCollection();
                foreach (Stroke stroke in mInkCanvas.Strokes)
                {
                    remaining.Add(stroke.GetEraseResult(points.Select(p => p.ToPoint()), new EllipseStylusShape(mLineWidth, mLineWidth)));
                }
                mInkCanvas.Strokes = remaining;
                return;
            }
            DrawingAttributes attributes = new DrawingAttributes();
            attributes.Color = ParseRgba(mLineColor);
            attributes.Width = mLineWidth;
            attributes.Height = mLineWidth;
            mInkCanvas.Strokes.Add(new Stroke(points, attributes));
        }

        /// <summary>
        /// Line colors are "#rrggbbaa".
        /// </summary>
        private static Color ParseRgba(string rgba)
        {
            uint value;
            if (rgba == null || rgba.Length != 9 || !uint.TryParse(rgba.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return Colors.Black;
            }
            return Color.FromArgb((byte)value, (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8));
        }

        private void InkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            List<Point> points = e.Stroke.StylusPoints
                .Select(p => new Point(p.X, p.Y * ReferenceSize / mInkCanvas.Height)).ToList();
            if (points.Count == 0)
            {
                return;
            }
            NemoServiceFactory.getNemoService()?.drawWhiteboardLine("#181818ff", mLineWidth, points);
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            mInkCanvas.Strokes.Clear();
            NemoServiceFactory.getNemoService()?.clearWhiteboard();
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().StopShare();
        }
    }
}
