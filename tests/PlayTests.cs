/*
 * Drives Form1's play, stop and shift handlers on generated tones, pumping the message loop so the
 * form's timers run, then reads its reader, timer and line-position fields.
 */
using System.Windows.Forms;

using NAudio.Wave;
using Xunit;

namespace Speech2Music.Tests
{
    public class PlayTests : FormTest
    {
        public PlayTests()
        {
            form.Show();
        }

        /// <summary>What File > Open does once its dialog has given the file.</summary>
        private void Open(string which, string path)
        {
            // which is "speech" or "music" and prefixes the field names, as in speechWAVfile and
            // speechWaveViewer.
            Set(which + "WAVfile", path);
            Get<CustomWaveViewer>(which + "WaveViewer").WaveStream = new WaveFileReader(path);
        }

        [Fact]
        public void SpeechPlayAdvancesTheReaderAtThePlayingPaceAndMovesTheLine()
        {
            Open("speech", Tone("speech.wav", 200, 3));
            Click("speechPlaybtn_Click");
            Pump(1000);

            // After about one second of pumping, the reader should be about one second in; the 0.7
            // to 1.3 range allows for timer and scheduling jitter.
            Assert.InRange(Get<WaveFileReader>("waveReader").CurrentTime.TotalSeconds, 0.7, 1.3);
            double width = Get<CustomWaveViewer>("speechWaveViewer").Width;
            // One second of a three-second file is a third of the width, about 0.33, which falls
            // inside the 0.2 to 0.45 window.
            Assert.InRange(Get<double>("lastWavPosition"), 0.2 * width, 0.45 * width);
        }

        [Fact]
        public void StopStopsThePlayback()
        {
            Open("speech", Tone("speech.wav", 200, 3));
            Click("speechPlaybtn_Click");
            Pump(300);
            Click("speechStopbtn_Click");
            long stoppedAt = Get<WaveFileReader>("waveReader").Position;
            Pump(300);

            // The reader's position staying the same for another 300 ms shows that nothing reads
            // from it after Stop.
            Assert.Equal(stoppedAt, Get<WaveFileReader>("waveReader").Position);
        }

        [Fact]
        public void MusicPlayStartsItsLine()
        {
            Open("music", Tone("music.wav", 440, 3));
            Click("musicPlaybtn_Click");
            Pump(500);

            Assert.NotNull(Get<Timer>("playTimer"));
            Assert.True(Get<double>("lastWavPosition") > 0);
        }

        [Fact]
        public void PlayThenShiftLeavesNoTimerReadingAReleasedReader()
        {
            Open("speech", Tone("speech.wav", 200, 3));
            Click("speechPlaybtn_Click");
            Pump(100);
            Click("shiftbtn_Click");

            Assert.Null(Get<Timer>("playTimer"));
            Pump(100);
        }
    }
}
