using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NAudio.Gui;
using NAudio.Wave;

namespace Speech2Music
{
    /// <summary>
    /// NAudio's WaveViewer drawn with a pen of its own, the whole 16-bit recording across its
    /// width, with playback lines that a second draw at the same x takes away again.
    /// </summary>
    public class CustomWaveViewer : WaveViewer
    {
        #region FIELDS
        private Pen pen = new Pen(Color.Black, 1F);

        // Lowest and highest sample of each pixel column, read once when the stream is set.
        private float[] lows = null;
        private float[] highs = null;

        // Columns that show a playback line.
        private HashSet<int> lines = new HashSet<int>();
        #endregion

        #region Properties

        public Color PenColor
        {
            get { return pen.Color; }
            set { pen.Color = value; Invalidate(); }
        }

        public float PenWidth
        {
            get { return pen.Width; }
            set { pen.Width = value; Invalidate(); }
        }

        /// <summary>
        /// The recording shown; null shows none. Its peaks are read when it is set.
        /// </summary>
        public new WaveStream WaveStream
        {
            get { return base.WaveStream; }
            set
            {
                base.WaveStream = value;
                lows = highs = null;
                lines.Clear();
                if (value != null)
                    ReadPeaks(value, Math.Max(Width, 1));
                Invalidate();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Pixels per millisecond of the recording. Half a pixel is added to the width, so that the
        /// line reaches at least Width when the recording has played to its end.
        /// </summary>
        public double pixelPerMillisecond()
        {
            if (WaveStream == null)
                return 0;

            return (Width + 0.5) / WaveStream.TotalTime.TotalMilliseconds;
        }

        /// <summary>
        /// Draws a vertical line at x over the whole height, or takes away the one already there.
        /// </summary>
        public void drawWavePosition(double x)
        {
            int column = (int)x;

            if (!lines.Remove(column))
                lines.Add(column);

            Invalidate(new Rectangle(column, 0, 1, Height));
        }

        private void ReadPeaks(WaveStream stream, int columns)
        {
            int blockAlign = stream.WaveFormat.BlockAlign;
            long frames = stream.Length / blockAlign;

            lows = new float[columns];
            highs = new float[columns];
            stream.Position = 0;

            for (int c = 0; c < columns; c++)
            {
                int count = (int)(frames * (c + 1) / columns - frames * c / columns) * blockAlign;
                byte[] buffer = new byte[count];
                int read = stream.Read(buffer, 0, count);

                short low = 0;
                short high = 0;
                for (int n = 0; n + 1 < read; n += 2)
                {
                    short sample = BitConverter.ToInt16(buffer, n);
                    low = Math.Min(low, sample);
                    high = Math.Max(high, sample);
                }
                lows[c] = (float)(low - short.MinValue) / ushort.MaxValue;
                highs[c] = (float)(high - short.MinValue) / ushort.MaxValue;
            }
            stream.Position = 0;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            for (int x = Math.Max(e.ClipRectangle.Left, 0); x < e.ClipRectangle.Right; x++)
            {
                if (lows != null)
                {
                    int c = (int)((long)x * lows.Length / Math.Max(Width, 1));
                    if (c < lows.Length)
                        e.Graphics.DrawLine(pen, x, Height * (1 - highs[c]), x, Height * (1 - lows[c]) + 1);
                }
                if (lines.Contains(x))
                    e.Graphics.DrawLine(SystemPens.ControlText, x, 0, x, Height);
            }
        }
        #endregion
    }
}
