/*
 * Base for the form tests: each test gets a new Form1 and a unique temporary folder set as the
 * current directory, so files Form1 writes by relative name land there and are deleted on Dispose.
 * Form1's private members are reached by name through reflection, the message loop is pumped by
 * hand, and sine tones are written and measured by FFT. Parallel runs are disabled because the
 * current directory and Application.OpenForms belong to the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using NAudio.Wave;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Speech2Music.Tests
{
    /// <summary>
    /// Reaches Form1's private handlers and fields, writes test tones and measures pitch. Each
    /// test runs in a working folder of its own, where Form1 writes its files.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "s2m-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDir = Environment.CurrentDirectory;
        /// <summary>
        /// Field initialisers run before the constructor body, so Form1 is built while the old
        /// directory is still current.
        /// </summary>
        protected readonly Form1 form = new Form1();

        protected FormTest()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Call("disposeWave");
            Call("disposePlayTimer");
            // Copied to a list first, because closing a form changes Application.OpenForms while
            // it is being enumerated.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Close();
            form.Dispose();
            Environment.CurrentDirectory = oldDir;
            // The form's disposal calls come first, because on Windows a file still open in the
            // folder makes this recursive delete throw.
            Directory.Delete(dir, true);
        }

        protected object Call(string name, params object[] args)
        {
            // GetMethod by name alone throws AmbiguousMatchException for an overloaded name, and a
            // misspelt name returns null, which then fails with a NullReferenceException.
            return typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, args);
        }

        protected void Click(string handler)
        {
            Call(handler, null, EventArgs.Empty);
        }

        protected T Get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
        }

        protected void Set(string name, object value)
        {
            typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(form, value);
        }

        /// <summary>Runs the form's message loop for ms milliseconds.</summary>
        protected static void Pump(int ms)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>Writes a 16-bit sine tone in every channel and returns its full path.</summary>
        protected string Tone(string name, double hz, double seconds, int rate = 44100, int channels = 1)
        {
            string path = Path.Combine(dir, name);
            using (var writer = new WaveFileWriter(path, new WaveFormat(rate, 16, channels)))
            {
                // For example, 0.5 s at 44100 Hz writes 22050 frames, each carrying the same
                // sample at half of full scale in every channel.
                for (int n = 0; n < (int)(seconds * rate); n++)
                    for (int c = 0; c < channels; c++)
                        writer.WriteSample(0.5f * (float)Math.Sin(2 * Math.PI * hz * n / rate));
            }
            return path;
        }

        /// <summary>The frequency of the largest magnitude in the file, or in seconds of it from start.</summary>
        protected static double Pitch(string path, double start = 0, double seconds = 0)
        {
            using (var reader = new WaveFileReader(path))
            {
                int rate = reader.WaveFormat.SampleRate;
                reader.CurrentTime = TimeSpan.FromSeconds(start);
                var samples = new System.Numerics.Complex[seconds > 0 ? (int)(seconds * rate) : reader.SampleCount];
                // Only the first channel of each frame is taken.
                for (int n = 0; n < samples.Length; n++)
                    samples[n] = reader.ReadNextSampleFrame()[0];
                MathNet.Numerics.IntegralTransforms.Fourier.Forward(samples);
                int peak = 0;
                // Only bins below half the length are searched, since a real signal's spectrum
                // mirrors above that point; bin 0 is the starting guess.
                for (int k = 1; k < samples.Length / 2; k++)
                    if (samples[k].Magnitude > samples[peak].Magnitude)
                        peak = k;
                // Bins are rate/length apart: one second at 44100 Hz gives 1 Hz steps, so a peak
                // at bin 440 returns 440.
                return (double)peak * rate / samples.Length;
            }
        }
    }
}
