/*
 * Uses the FormTest base, which gives each test a new Form1 in its own folder, to check three
 * things: that the main form is built as expected, that the wave viewer paints its peaks and
 * toggles its playback line, and that repeated About clicks leave a single box open.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using NAudio.Wave;
using Xunit;

namespace Speech2Music.Tests
{
    public class FormTests : FormTest
    {
        [Fact]
        public void MainFormBuildsWithItsControlsAndIcon()
        {
            Assert.Equal("Speech to Music", form.Text);
            Assert.NotNull(form.Icon);
            // Counts only viewers placed directly on the form, because OfType over form.Controls
            // does not search nested containers.
            Assert.Equal(3, form.Controls.OfType<CustomWaveViewer>().Count());
            Assert.Equal(new[] { "Open Speech Wav", "Open Music Wav" },
                ((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
        }

        [Fact]
        public void ViewerDrawsTheWaveInPenColorAndTakesAwayALineDrawnTwice()
        {
            var viewer = new CustomWaveViewer { Size = new Size(200, 100), BackColor = Color.Gray, PenColor = Color.Purple };
            viewer.WaveStream = new WaveFileReader(Tone("tone.wav", 200, 0.5));

            Bitmap before = Draw(viewer);
            // A half-amplitude tone peaks near 16383 and -16383, which map to about 0.75 and 0.25
            // of the height. Each column is therefore drawn from y=25 to y=75, so y=50 takes the
            // pen colour and y=5 keeps the background.
            Assert.Equal(Color.Purple.ToArgb(), before.GetPixel(100, 50).ToArgb());
            Assert.Equal(Color.Gray.ToArgb(), before.GetPixel(100, 5).ToArgb());

            viewer.drawWavePosition(50.7);
            Assert.NotEqual(before.GetPixel(50, 5), Draw(viewer).GetPixel(50, 5));
            // 50.7 and 50.2 both truncate to column 50, so this second call removes the line the
            // first drew, and the whole bitmap must again match the first drawing pixel for pixel.
            viewer.drawWavePosition(50.2);
            Bitmap after = Draw(viewer);
            for (int x = 0; x < 200; x++)
                for (int y = 0; y < 100; y++)
                    Assert.Equal(before.GetPixel(x, y), after.GetPixel(x, y));

            // The timers stop the line at Width, which it reaches at the end of the recording.
            Assert.True(viewer.pixelPerMillisecond() * viewer.WaveStream.TotalTime.TotalMilliseconds >= viewer.Width);
            viewer.WaveStream.Dispose();
        }

        private static Bitmap Draw(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        [Fact]
        public void AboutClickedTwiceLeavesOneAboutBox()
        {
            form.Show();
            Click("aboutToolStripMenuItem_Click");
            Click("aboutToolStripMenuItem_Click");
            Assert.Single(Application.OpenForms.OfType<About>());
        }
    }
}
