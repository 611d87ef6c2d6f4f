/*
 * Runs Form1's pitch shift on generated tones in the test folder and checks the TestPitchShift.wav
 * it writes. The output must have the same header and length as speechMono.wav and a dominant
 * pitch equal to the music's, a silent music chunk must leave its speech as it is, and files of
 * different lengths must produce no output. StereoToMono, GetWaveData, ResetChannels and
 * FFTWavFile are also called directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using NAudio.Wave;
using Xunit;

namespace Speech2Music.Tests
{
    public class ShiftTests : FormTest
    {
        private void Shift(string speech, string music, bool onePerSecond)
        {
            Set("speechWAVfile", speech);
            Set("musicWAVfile", music);
            // Checking a radio button picks the mode: onerb for the per-second tests and
            // onetotalrb for the one-total test.
            Get<RadioButton>(onePerSecond ? "onerb" : "onetotalrb").Checked = true;
            Click("shiftbtn_Click");
        }

        private static void AssertKeepsSpeechHeaderAndLength()
        {
            byte[] speech = File.ReadAllBytes("speechMono.wav");
            byte[] shift = File.ReadAllBytes("TestPitchShift.wav");
            Assert.Equal(speech.Length, shift.Length);
            // Both the total length and the first 46 bytes, where these tone files' samples begin,
            // must match.
            Assert.Equal(speech.Take(46), shift.Take(46));
        }

        [Fact]
        public void OnePerSecondShiftsAnOctaveUpThenTheRestToTheMusicPitch()
        {
            // 200 Hz is more than an octave below 440 Hz, and 2.5 s gives two whole one-second
            // chunks plus a half-second remainder.
            Shift(Tone("speech.wav", 200, 2.5), Tone("music.wav", 440, 2.5, channels: 2), true);

            AssertKeepsSpeechHeaderAndLength();
            // Each whole chunk ends at the music's pitch; the trailing half second is not analysed.
            Assert.InRange(Pitch("TestPitchShift.wav", 0, 1), 430, 450);
            Assert.InRange(Pitch("TestPitchShift.wav", 1, 1), 430, 450);
            Assert.Equal("", Get<Label>("processinglbl").Text);
        }

        [Fact]
        public void OneTotalSampleShiftsAnOctaveDownThenTheRestToTheMusicPitch()
        {
            Shift(Tone("speech.wav", 500, 1.2), Tone("music.wav", 220, 1.2), false);

            AssertKeepsSpeechHeaderAndLength();
            Assert.InRange(Pitch("TestPitchShift.wav"), 215, 225);
        }

        [Fact]
        public void ASilentMusicChunkLeavesItsSpeechAsItIs()
        {
            string music = Tone("music.wav", 440, 2);
            byte[] bytes = File.ReadAllBytes(music);
            // The 88200 bytes from offset 46 are the first second of 44100 Hz 16-bit mono samples,
            // so only the first music chunk becomes silent.
            Array.Clear(bytes, 46, 88200);
            File.WriteAllBytes(music, bytes);
            // Off the test's thread, so that a shift that never ends fails the test.
            Task shift = Task.Run(() => Shift(Tone("speech.wav", 200, 2), music, true));

            Assert.True(shift.Wait(30000));
            // The silent first second keeps the speech's 200 Hz, while the second second still
            // takes the music's 440 Hz.
            Assert.InRange(Pitch("TestPitchShift.wav", 0, 1), 195, 205);
            Assert.InRange(Pitch("TestPitchShift.wav", 1, 1), 430, 450);
        }

        [Fact]
        public void FilesOfDifferentLengthsWriteNothingAndReleaseBothMonoFiles()
        {
            Shift(Tone("speech.wav", 200, 1.5), Tone("music.wav", 440, 1.0), true);

            Assert.False(File.Exists("TestPitchShift.wav"));
            // Opening with FileShare.None throws while any other handle to the file is open.
            File.Open("musicMono.wav", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            File.Open("speechMono.wav", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void StereoToMonoGives16BitMonoAtTheSourceRate()
        {
            form.StereoToMono(Tone("stereo.wav", 300, 0.5, 22050, 2), "mono.wav");

            using (var reader = new WaveFileReader("mono.wav"))
            {
                Assert.Equal(new WaveFormat(22050, 16, 1), reader.WaveFormat);
                // 0.5 s at 22050 Hz is 11025 frames, so the source rate is kept.
                Assert.Equal(22050 / 2, reader.SampleCount);
            }
            Assert.InRange(Pitch("mono.wav"), 298, 302);
        }

        [Fact]
        public void GetWaveDataThenResetChannelsGiveBackTheSamplesAtFullRange()
        {
            string path = Tone("tone.wav", 440, 0.25);
            Form1.GetWaveData(path, out byte[] header, out byte[] data, out int rate, out float[] left, out float[] right);
            byte[] copy = new byte[data.Length];
            Form1.ResetChannels(left, right, ref copy);

            Assert.Equal(44100, rate);
            Assert.Equal(File.ReadAllBytes(path).Length, header.Length + data.Length);
            short max = 0;
            for (int n = 0; n < data.Length; n += 2)
                max = Math.Max(max, Math.Abs(BitConverter.ToInt16(data, n)));
            // Expects copy to be data scaled so its largest magnitude reaches 32767; this tone
            // peaks near 16383, so copy is about twice data, allowing 2 either way for rounding.
            for (int n = 0; n < data.Length; n += 2)
                Assert.InRange(BitConverter.ToInt16(copy, n) - BitConverter.ToInt16(data, n) * 32767.0 / max, -2, 2);
        }

        [Fact]
        public void FFTWavFileReturnsTheBinOfATone()
        {
            // 100 whole cycles in 4096 samples put all the energy in bin 100.
            float[] samples = Enumerable.Range(0, 4096).Select(n => (float)Math.Sin(2 * Math.PI * 100 * n / 4096)).ToArray();

            Assert.Equal(100, Form1.FFTWavFile(samples));
        }
    }
}
