/*
 * Loads a speech WAV and a music WAV, plays the speech and music with a moving position line (the
 * shifted track plays without one), and builds a third track in which each chunk of speech that
 * has a pitch is shifted by the ratio of the music's peak frequency to the speech's in that chunk.
 * The shift path runs shiftbtn_Click, then StereoToMono for both inputs, then GetWaveData on the
 * mono speech, then FFTWavFile on both signals for each chunk, then ShiftValue (which calls
 * ShiftOctave and ResetChannels), and finally WriteShift. GetWaveData must run before the chunk
 * loop, because ShiftValue and ShiftOctave work on the fields it fills (speechheader, data_l,
 * data_r and sampleRate) and on the shiftdata and copydata buffers sized from its output. Playback
 * uses one waveReader and one waveOut for all three tracks, and the single playTimer reads
 * waveReader. Starting a track or a new shift therefore disposes what was there before.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using NAudio.Wave;

namespace Speech2Music
{
    public class Form1 : Form
    {
        #region FIELDS
        /// <summary>
        /// Samples per analysis chunk: 44100 when the per-second option is on, otherwise the whole
        /// mono speech sample count, so the loop then runs once.
        /// </summary>
        private int fftSize;
        public System.Windows.Forms.Timer playTimer;
        /// <summary>
        /// Stays null until a music file is chosen; the play and shift handlers check it before
        /// doing anything.
        /// </summary>
        private string musicWAVfile = null;
        /// <summary>
        /// The working mono copies are written to these fixed relative names, so each shift
        /// overwrites the previous run's files.
        /// </summary>
        private string musicWAVfileMono = "musicMono.wav";
        private string speechWAVfile = null;
        private string speechWAVfileMono = "speechMono.wav";
        /// <summary>
        /// Set to the working output file's name by ShiftValue or WriteShift; while it is null no
        /// shift has run, which the shift, play and save handlers test.
        /// </summary>
        private string shiftWAVfile = null;

        /// <summary>
        /// Bytes of the mono speech file up to the first sample, written back unchanged in front of
        /// shiftdata so the output keeps the speech file's format and sizes.
        /// </summary>
        private byte[] speechheader = null; 
        private byte[] speechdata = null;
        /// <summary>
        /// shiftdata holds the output sample bytes, seeded with the unshifted speech so chunks that
        /// are never shifted keep their sound; copydata is scratch that ResetChannels rewrites on
        /// every chunk.
        /// </summary>
        private byte[] shiftdata = null;
        private byte[] copydata = null;

        private byte[] header = null;
        private byte[] data = null;

        /// <summary>
        /// Decoded channels of the mono speech, scaled to about -1..1; data_r stays null for
        /// one-channel files, and the pitch shifts rewrite data_l in place.
        /// </summary>
        private float[] data_l = null;
        private float[] data_r = null;

        /// <summary>
        /// Defaults only; StereoToMono and, when the shift runs, GetWaveData overwrite them with
        /// the file's values.
        /// </summary>
        private int sampleRate = 44100;
        private int bitsPerSample = 16;

        /// <summary>
        /// Float samples read back from the mono files, sized at half of each file's byte count.
        /// </summary>
        private float[] musicsamples = null;
        private float[] speechsamples = null;

        /// <summary>
        /// One reader and one output serve whichever track was played last; playWAV replaces both.
        /// </summary>
        private WaveFileReader waveReader = null;
        private DirectSoundOut waveOut = null;

        /// <summary>
        /// Pixel x of the playback line on the current tick and on the tick before.
        /// </summary>
        double wavPosition = 0;
        double lastWavPosition = 0;

        private About AboutForm;
        #endregion

        #region CONSTRUCTOR

        public Form1()
        {
            this.WindowState = FormWindowState.Maximized;

            InitializeComponent();
        }
        #endregion

        #region Event Handler Methods

        //Opens the Speech wave file and loads it in a viewer
        private void openSpeechWavToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The reader handed to the viewer keeps the file open; only the path is stored for
            // playback and shifting, which open their own readers.
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "Wave File (*,wav)|*.wav;";

            if (openFile.ShowDialog() != DialogResult.OK)
                return;

            speechWAVfile = openFile.FileName;
            this.speechWaveViewer.WaveStream = new WaveFileReader(speechWAVfile);
        }

        //Opens the Music wave file and loads it in a viewer
        private void openMusicWavToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "Wave File (*,wav)|*.wav;";

            if (openFile.ShowDialog() != DialogResult.OK)
                return;

            musicWAVfile = openFile.FileName;
            this.musicWaveViewer.WaveStream = new WaveFileReader(musicWAVfile);

        }

        //Allows the user to open the About box
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Counts every open window. A count of 1 means only this form is open, so a new About
            // is created; while the About is still open the count is 2 and the existing one is
            // brought forward.
            int openForms = 0;
            foreach (Form frm in Application.OpenForms)
                openForms++;

            if (openForms == 1)
            { AboutForm = new About(); AboutForm.Show(); }
            else
                AboutForm.Activate();
        }

        //Play Speech Wav File
        private void speechPlaybtn_Click(object sender, EventArgs e)
        {
            // Playback must start first, because speechPlayLine reads the new waveReader's
            // position.
            if (speechWAVfile != null)
            {
                playWAV(speechWAVfile);
                speechPlayLine();
            }
        }
        
        //Play Music Wav File
        private void musicPlaybtn_Click(object sender, EventArgs e)
        {
            if (musicWAVfile != null)
            {
                playWAV(musicWAVfile);
                musicPlayLine();
            }
        }

        //Play Shift Wav File
        private void shiftPlaybtn_Click(object sender, EventArgs e)
        {
            // The shifted track plays without a moving line.
            if (shiftWAVfile != null)
            {
                playWAV(shiftWAVfile);
            }
        }

        //Stop Speech Wav File
        private void speechStopbtn_Click(object sender, EventArgs e)
        {
            stopWAV(speechWAVfile);
        }

        //Stop Music Wav File
        private void musicStopbtn_Click(object sender, EventArgs e)
        {
            stopWAV(musicWAVfile);
        }

        //Stop Shift Wav File
        private void shiftStopbtn_Click(object sender, EventArgs e)
        {
            stopWAV(shiftWAVfile);
        }
        #endregion

        #region WAVFunctionality

        /// <summary>
        /// Plays the specified WaveFile using NAudio
        /// </summary>
        /// <param name="waveFile"></param>
        private void playWAV(string waveFile)
        {
            // Releases the previous output, reader and play timer first, so only one track plays
            // and no earlier reader stays open.
            disposeWave();

            waveReader = new WaveFileReader(waveFile);
            waveOut = new DirectSoundOut();
            // WaveChannel32 turns the reader's samples into the 32-bit float stream that
            // DirectSoundOut is initialised with.
            waveOut.Init(new WaveChannel32(waveReader));

            if (waveOut != null)
            {
                waveOut.Play();
            }
        }

        /// <summary>
        /// Pauses the WaveFile using NAudio
        /// </summary>
        /// <param name="waveFile"></param>
        private void pauseWAV(string waveFile)
        {

            // As in stopWAV, the path is not used; whatever output is current is paused.
            if (waveOut != null)
            {
                waveOut.Pause();
            }
        }

        /// <summary>
        /// Stops the specified WaveFile using NAudio
        /// </summary>
        /// <param name="waveFile"></param>
        private void stopWAV(string waveFile)
        {
            // The path is not used; whatever output is current is stopped, so any Stop button
            // halts any track. The reader and the timer are left in place.
            if (waveOut != null)
            {
                waveOut.Stop();
            }                           
        }

        /// <summary>
        /// Draws a playback line when the Speech Wav has been playing.
        /// </summary>
        public void speechPlayLine()
        {
            if (playTimer != null)
                disposePlayTimer();

            // Converts elapsed playback time to a pixel offset in the viewer; for example, 0.5
            // px/ms at 2000 ms puts the line at x = 1000.
            wavPosition = speechWaveViewer.pixelPerMillisecond() *
                waveReader.CurrentTime.TotalMilliseconds;
            lastWavPosition = wavPosition;

            speechWaveViewer.drawWavePosition(wavPosition);

            // A new timer for each play replaces any earlier one, so only one tick handler moves a
            // line at a time.
            playTimer = new System.Windows.Forms.Timer();
            playTimer.Interval = 1;

            playTimer.Tick += new EventHandler(speechPlayTimer_Tick);
            playTimer.Enabled = true;
            playTimer.Start();
        }

        /// <summary>
        /// timer method for drawing the playback line of the Speech Wav.
        /// </summary>
        private void speechPlayTimer_Tick(Object sender, EventArgs e)
        {
            wavPosition = speechWaveViewer.pixelPerMillisecond() *
                this.waveReader.CurrentTime.TotalMilliseconds;
            // Both the previous and the new x go to drawWavePosition on each tick, with
            // lastWavPosition carrying the previous tick's value.
            this.speechWaveViewer.drawWavePosition(lastWavPosition);
            this.speechWaveViewer.drawWavePosition(wavPosition);

            lastWavPosition = wavPosition;

            // Once the line reaches the viewer's right edge, the timer is stopped and dropped;
            // playback itself is not touched.
            if (wavPosition >= speechWaveViewer.Width)
            {
                playTimer.Enabled = false;
                this.speechWaveViewer.drawWavePosition(lastWavPosition);
                disposePlayTimer();
            }
        }

        /// <summary>
        /// Draws a playback line when the Music Wav has been playing.
        /// </summary>
        public void musicPlayLine()
        {
            // Same steps as speechPlayLine, but against musicWaveViewer and its tick handler.
            if (playTimer != null)
                disposePlayTimer();

            wavPosition = musicWaveViewer.pixelPerMillisecond() *
                waveReader.CurrentTime.TotalMilliseconds;
            lastWavPosition = wavPosition;

            musicWaveViewer.drawWavePosition(wavPosition);

            playTimer = new System.Windows.Forms.Timer();
            playTimer.Interval = 1;
            playTimer.Tick += new EventHandler(musicPlayTimer_Tick);
            playTimer.Enabled = true;
            playTimer.Start();
        }

        /// <summary>
        /// timer method for drawing the playback line of the Music Wav.
        /// </summary>
        private void musicPlayTimer_Tick(Object sender, EventArgs e)
        {
            wavPosition = musicWaveViewer.pixelPerMillisecond() *
                this.waveReader.CurrentTime.TotalMilliseconds;
            this.musicWaveViewer.drawWavePosition(lastWavPosition);
            this.musicWaveViewer.drawWavePosition(wavPosition);

            lastWavPosition = wavPosition;

            if (wavPosition >= musicWaveViewer.Width)
            {
                playTimer.Enabled = false;
                this.musicWaveViewer.drawWavePosition(lastWavPosition);
                disposePlayTimer();
            }
        }
        /// <summary>
        /// Dispose timer and set it to null
        /// </summary>
        private void disposePlayTimer()
        {
            // Does nothing when no timer exists, so callers may call it without checking.
            if (playTimer != null)
            {
                playTimer.Stop();
                playTimer.Enabled = false;
                playTimer.Dispose();
                playTimer = null;
            }
        }

        /// <summary>
        /// Dispose of the waveReader and waveOut for NAudio
        /// </summary>
        private void disposeWave()
        {
            if (waveOut != null)
            {
                // A track that is still playing is stopped before it is disposed.
                if (waveOut.PlaybackState == PlaybackState.Playing)
                    waveOut.Stop();

                waveOut.Dispose();
                waveOut = null;
            }
            if (waveReader != null)
            {
                // The playback line's timer reads this reader, so it goes with it.
                disposePlayTimer();
                waveReader.Dispose();
                waveReader = null;
            }
        }

        /// <summary>
        /// Saves the shiftWAV file
        /// </summary>
        private void shiftSavebtn_Click(object sender, EventArgs e)
        {
            // The dialog result is not checked; a cancelled dialog leaves FileName empty, which
            // the test below catches.
            SaveFileDialog saveWav = new SaveFileDialog();
            saveWav.Filter = "Wave File (*,wav)|*.wav;";
            saveWav.Title = "Save Wav File As";
            saveWav.ShowDialog();

            if (saveWav.FileName != "" && shiftWAVfile != null)
            {
                // Copies the working output file byte for byte, so the saved file is exactly what
                // the shift viewer shows.
                byte[] saving = File.ReadAllBytes(shiftWAVfile);

                File.WriteAllBytes(saveWav.FileName, saving);
            }
        }

        #endregion

        #region PerformShift
       
        /// <summary>
        /// Use for processing
        /// </summary>
        private void shiftbtn_Click(object sender, EventArgs e)
        {
            if (shiftWAVfile != null)
            {
                // Asked only when an earlier shift exists, since the next run deletes and rewrites
                // the working output file.
                DialogResult yesNo = MessageBox.Show("If you continue, any unsaved data will be lost.", "Continue?", MessageBoxButtons.YesNo);

                if(yesNo == DialogResult.No)
                    return;
                else shiftWaveViewer.WaveStream.Close();
            }

            // Releases any playback reader, which may be open on the working output file.
            disposeWave();

            if ((musicWAVfile != null) && (speechWAVfile != null))
            {
                processinglbl.Text = "PROCESSING";
                // The shift holds the message loop, so the label is painted before it starts.
                Application.DoEvents();
                // Both mono files are written before being read; speech is converted second, so
                // sampleRate ends up as the speech rate.
                StereoToMono(musicWAVfile, musicWAVfileMono);
                StereoToMono(speechWAVfile, speechWAVfileMono);

                // AudioFileReader supplies the samples as floats, while the raw bytes read below
                // are only used for their lengths.
                var musicreader = new AudioFileReader(musicWAVfileMono);
                var speechreader = new AudioFileReader(speechWAVfileMono);

                byte[] musicdata = File.ReadAllBytes(musicWAVfileMono);
                // This local shadows the field; the field this.speechdata is filled later by
                // GetWaveData with the sample bytes only.
                byte[] speechdata = File.ReadAllBytes(speechWAVfileMono);
                this.shiftdata = new byte[speechdata.Length];

                // The two mono files must have exactly the same byte length, header included;
                // otherwise nothing is shifted and no output is written.
                if (musicdata.Length == speechdata.Length)
                {

                    int countSecond = 0;
                    int chunkStart = 0;

                    musicsamples = new float[musicdata.Length / 2];
                    speechsamples = new float[speechdata.Length / 2];

                    // onerb is checked by default; the other radio button in its group selects one
                    // chunk that spans the whole speech.
                    if(onerb.Checked)
                    {
                        fftSize = 44100;
                    }
                    else
                    {
                        fftSize = speechsamples.Length;
                    }

                    //length of one chunk in seconds
                    double second = (double)fftSize / sampleRate;

                    //number of iterations
                    int counter = musicsamples.Length / fftSize;

                    // counter is the number of whole chunks. A 0.5 s clip at 44100 Hz gives about
                    // 22050 samples and a counter of 0, so the loop does not run and the output is
                    // the unshifted speech.
                    if (counter == 0)
                    {
                        countSecond = 1;
                    }

                    //Get waveData info
                    GetWaveData(speechWAVfileMono, out speechheader, out this.speechdata, out sampleRate, out data_l, out data_r);

                    //Byte array for placing altered bits
                    shiftdata = new byte[this.speechdata.Length];
                    copydata = new byte[this.speechdata.Length];

                    // shiftdata starts as the unshifted speech so chunks that are never shifted
                    // keep their sound; copydata gets the same bytes, but ResetChannels rewrites
                    // it on every chunk.
                    Array.Copy(this.speechdata, shiftdata, this.speechdata.Length);
                    Array.Copy(this.speechdata, copydata, this.speechdata.Length);

                    // The shifts work on data_l in place, so each chunk starts again from this
                    // copy of the unshifted speech.
                    float[] unshifted_l = (float[])data_l.Clone();

                    while (countSecond < counter)
                    {
                        Array.Copy(unshifted_l, data_l, data_l.Length);
                        musicreader.Read(musicsamples, 0, musicsamples.Length);
                        speechreader.Read(speechsamples, 0, speechsamples.Length);

                        // Each chunk gets its own array so FFTWavFile sees only that span; with
                        // fftSize 44100, chunk 2 takes samples 88200 to 132299.
                        float[] temparrayspeech = new float[fftSize];
                        int h = 0;

                        // chunkStart is the sample offset of the current chunk, so both temporary
                        // arrays cover the same span of the two recordings.
                        for (int x = chunkStart; x < chunkStart + fftSize; x++)
                        {
                            //fill samples
                            temparrayspeech[h] = speechsamples[x];
                            h++;
                        }
                        float[] temparraymusic = new float[fftSize];
                        h = 0;

                        for (int x = chunkStart; x < chunkStart + fftSize; x++)
                        {
                            temparraymusic[h] = musicsamples[x];
                            h++;
                        }

                        //speech
                        float speechfreq = FFTWavFile(temparrayspeech);
                        // FFTWavFile returns a bin index, and dividing by the chunk length in
                        // seconds turns it into Hz. With 88200 samples at 44100 Hz, second is 2,
                        // so bin 440 gives 220 Hz.
                        speechfreq /= (float)second;

                        //music
                        float musicfreq = FFTWavFile(temparraymusic);
                        musicfreq /= (float)second;

                        // Shifts data_l by the music-to-speech ratio and copies this chunk's
                        // re-encoded bytes into shiftdata.
                        ShiftValue(speechfreq, musicfreq, fftSize, countSecond);

                        chunkStart += fftSize;
                        countSecond++;
                    }

                    // Writes the header plus shiftdata and loads the result into the shift viewer.
                    WriteShift();
                    
                }
                // Closed whether or not the shift ran, so neither mono file stays open.
                musicreader.Close();
                speechreader.Close();
                processinglbl.Text = "";
            }
        }

        /// <summary>
        /// Convert Wav file from Stereo to Mono with NAudio
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="outputFile"></param>
        public void StereoToMono(string sourceFile, string outputFile)
        {
            // Also records the source's sampleRate and bitsPerSample into the fields as a side
            // effect.
            using (WaveFileReader reader = new WaveFileReader(sourceFile))
            {
                sampleRate = reader.WaveFormat.SampleRate;
                bitsPerSample = reader.WaveFormat.BitsPerSample;

                // Same rate as the source, one channel.
                var outFormat = new WaveFormat(reader.WaveFormat.SampleRate, 1);

                using (MediaFoundationResampler resampler = new MediaFoundationResampler(reader, outFormat))
                {
                    // Format of new file will be: 16 bit PCM
                    if (File.Exists(outputFile))
                        File.Delete(outputFile);
                    // Any earlier output was removed just above, so this writes a fresh file.
                    WaveFileWriter.CreateWaveFile(outputFile, resampler);
                }
            }

        }

        /// <summary>
        /// Write bytes of shifted part to shiftWAV file
        /// </summary>
        public void WriteShift()
        {
            //write to a wav file
            shiftWAVfile = "TestPitchShift.wav";

            // The viewer from the previous run must already be closed; shiftbtn_Click closes it
            // before starting.
            if (File.Exists(shiftWAVfile))
                File.Delete(shiftWAVfile);

            using (var writer = new BinaryWriter(File.OpenWrite(shiftWAVfile)))
            {
                // speechheader carries the sizes of the mono speech file, which still match
                // because shiftdata has the same length as its sample bytes.
                writer.Write(speechheader);
                writer.Write(shiftdata);
            }
            // The viewer's reader holds the file open until the next shift closes it.
            shiftWaveViewer.WaveStream = new WaveFileReader(shiftWAVfile);
        }

        /// <summary>
        /// Calculate FFT value of given Wav Samples
        /// </summary>
        /// <param name="samples"></param>
        /// <returns></returns>
        public static float FFTWavFile(float[] samples)
        {
            // The real samples become complex values with a zero imaginary part, for an in-place
            // forward transform.
            System.Numerics.Complex[] c = new System.Numerics.Complex[samples.Length];

            for (int x = 0; x < c.Length; x++)
            {
                c[x] = new System.Numerics.Complex(samples[x], 0);
            }

            // MathNet's forward transform with its default options; c now holds one complex bin
            // per input sample.
            MathNet.Numerics.IntegralTransforms.Fourier.Forward(c);

            // Only the first half is kept, because for real input the magnitudes of the second
            // half mirror the first.
            double[] amplitudes = new double[c.Length / 2];

           for (int x = 0; x < amplitudes.Length; x++ )
           {
               amplitudes[x] = c[x].Magnitude;
           }

            double max = amplitudes.Max();

           // IndexOf gives the first bin holding the peak. A silent chunk has all magnitudes at
           // zero and yields bin 0, which ShiftValue treats as having no pitch.
           int maxIndex = amplitudes.ToList().IndexOf(max);

           // This is a bin index, not Hz; callers scale it by the chunk duration.
           return maxIndex;
        }

        /// <summary>
        /// Counts how many octaves the music frequency lies from the speech frequency, then
        /// pitch-shifts data_l by 2 or 0.5 that many times. With sf 100 and mf 440, test halves to
        /// 220 and then 110, giving 2 and two upward shifts. With sf 400 and mf 100, test doubles
        /// to 200, giving -1 and one downward shift.
        /// </summary>
        public int ShiftOctave(float sf, float mf)
        {
            int oct = 0;

            float test = mf;

            // Runs while the speech is more than an octave above the folded music frequency.
            while (sf > test * 2f)
            {
                oct--;

                test *= 2f;
            }

            while (test > sf * 2f)
            {
                oct++;

                test /= 2f;
            }

            // The count is saved before the shifting loops run oct down to zero, so ShiftValue can
            // fold mf by the same amount.
            int octaves = oct;
            while(oct > 0)
            {
                if(data_l != null)
                    PitchShifter.PitchShift(2f, data_l.Length, 1024, 10, this.sampleRate, data_l);

                // Only data_l is shifted here. ShiftValue encodes it into copydata once, so the
                // chunks already in shiftdata stay as they are.
                oct--;
            }
            while(oct < 0)
            {
                if (data_l != null)
                    PitchShifter.PitchShift(0.5f, data_l.Length, 1024, 10, this.sampleRate, data_l);

                oct++;
            }

            return octaves;
        }

        /// <summary>
        /// Shift by the difference between the two fundamental frequencies
        /// </summary>
        /// <param name="sf">Speech Frequency</param>
        /// <param name="mf">Music Frequency</param>
        public void ShiftValue(float sf, float mf, int fftSize, int count)
        {
            // A silent chunk peaks at bin 0, so it has no pitch to fold octaves by or to shift
            // toward. Its speech stays as it is in shiftdata.
            if (sf <= 0 || mf <= 0)
                return;

            // Before folding this is the raw ratio; the loops below recompute it once mf has been
            // moved into the speech's octave.
            float freqdifference = mf / sf;
            // Byte length of one chunk, at 2 bytes per 16-bit mono sample.
            int fs2 = fftSize * 2;

           int ocval = ShiftOctave(sf, mf);

               // Folds mf by the octaves already applied in ShiftOctave, so the remaining shift is
               // small. With sf 100 and mf 440, mf becomes 110 and freqdifference 1.1; together
               // with the two octave shifts, data_l moves by 4 × 1.1 = 4.4, which is 440 / 100.
               while(ocval > 0)
               {
                    mf = mf / 2;
                    freqdifference = mf / sf;
                    ocval--;
               }
               while (ocval < 0)
               {
                   mf = mf * 2;
                   freqdifference = mf / sf;
                   ocval++;
               }

            // The whole of data_l is shifted, not just this chunk; only this chunk's bytes are
            // used below.
            if (data_l != null)
                PitchShifter.PitchShift(freqdifference, data_l.Length, 1024, 10, this.sampleRate, data_l);

            // Re-encodes all of data_l into copydata, scaled so its loudest sample reaches the
            // full 16-bit range.
            Form1.ResetChannels(data_l, data_r, ref copydata);
            
            // The last chunk is clipped to what remains of copydata. With 200000 bytes, fftSize
            // 44100 and count 2, fs2 is 88200 and the chunk would end at 264600, so fs2 becomes
            // 200000 - 176400 = 23600.
            if((fs2*count) + fs2 > copydata.Length)
            {
                fs2 = copydata.Length - (fs2 * count); 
            }

            // Copies this chunk's byte span, which starts at fftSize × 2 × count, from the
            // re-encoded speech into the output.
            Array.Copy(copydata, fftSize * 2 * count, shiftdata, fftSize * 2 * count, fs2);

            //write to a wav file
            shiftWAVfile = "TestPitchShift.wav";

            // The working file is rewritten after every chunk, so it holds all the chunks done so
            // far.
            if (File.Exists(shiftWAVfile))
                File.Delete(shiftWAVfile);

            using (var writer = new BinaryWriter(File.OpenWrite(shiftWAVfile)))
            {
                writer.Write(speechheader);
                writer.Write(shiftdata);
            }
        }

        #endregion
        
        #region WavMethods

        /// <summary>
        /// Get Wave Data
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="header"></param>
        /// <param name="data"></param>
        /// <param name="sampleRate"></param>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public static void GetWaveData(string filename,
                                        out byte[] header,
                                            out byte[] data,
                                                out int sampleRate,
                                                    out float[] left,
                                                        out float[] right)
        {
            // The fields read at fixed offsets assume a canonical RIFF layout in which the format
            // chunk starts at byte 12.
            byte[] bytes = File.ReadAllBytes(filename);

            // Only the low byte of the two-byte channel count is read; bytes 24 to 27 hold the
            // little-endian sample rate.
            int channels = bytes[22];
            sampleRate = BitConverter.ToInt32(bytes, 24);

            int offset = 12; // First Subchunk ID from 12 to 16

            // Keeps iterating until it finds the data portion of the .wav
            while (!(bytes[offset] == 100 && // d
                    bytes[offset + 1] == 97 && // a
                    bytes[offset + 2] == 116 && // t
                    bytes[offset + 3] == 97)) // a
            {
                // Skips a non-data chunk by stepping past its 4-byte id, reading its little-endian
                // size, and then stepping past the size field and the body. In a canonical 44-byte
                // file, the fmt chunk at 12 has size 16, so offset moves to 36, where the data id
                // is found.
                offset += 4;
                int chunkSize = bytes[offset] + (bytes[offset + 1] << 8) + (bytes[offset + 2] << 16) + (bytes[offset + 3] << 24);
                offset += 4 + chunkSize;
            }
            // Steps past the data id; the next four bytes are the sample byte count, after which
            // offset marks the first sample (44 in the canonical case).
            offset += 4;

            int dataSize = BitConverter.ToInt32(bytes, offset);
            offset += 4;

            // Decoding assumes 16-bit samples: 2 bytes per value, halved again per channel when
            // the file is stereo.
            int valueCount = dataSize / 2;
            if (channels == 2) valueCount /= 2;
            left = new float[valueCount];
            if (channels == 2) right = new float[valueCount]; else right = null;

            // header is every byte before the samples, so writing it back followed by an
            // equal-length data block reproduces the original layout.
            header = new byte[offset];
            Array.Copy(bytes, header, offset);
            data = new byte[dataSize];
            Array.Copy(bytes, offset, data, 0, dataSize);

            // Stereo samples are interleaved left then right, so offset advances 2 or 4 bytes per
            // frame.
            int pos = 0;
            while (pos < valueCount)
            {
                left[pos] = BytesToNormalized_16(bytes[offset], bytes[offset + 1]);
                offset += 2;
                if (channels == 2)
                {
                    right[pos] = BytesToNormalized_16(bytes[offset], bytes[offset + 1]);
                    offset += 2;
                }
                pos++;
            }
        }

        /// <summary>
        /// Reset Left and Right Channels, to place data in new byte array
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="data"></param>
        public static void ResetChannels(float[] left, float[] right, ref byte[] data)
        {
            
            // Scale factor that maps the loudest left sample to 32767; only the left channel is
            // measured, and the right channel uses the same k. With a peak of 0.5, k is 65534.
            float k = 32767.0f / left.Select(x => Math.Abs(x)).Max();

            // Cleared first so any bytes past the written samples end up as zero.
            Array.Clear(data, 0, data.Length);

            int sampleCount = left.Length;

            // The MemoryStream wraps the caller's array directly, so the writer fills data in
            // place and cannot grow it.
            using (var writer = new BinaryWriter(new MemoryStream(data)))
            {
                for (int i = 0; i < sampleCount; i++)
                {

                    byte firstByte;
                    byte secondByte;

                    // Written little-endian, left then right for stereo, matching the order in
                    // which GetWaveData reads.
                    NormalizedToBytes_16(left[i],
                                        k,
                                            out firstByte,
                                                out secondByte);

                    writer.Write(firstByte);
                    writer.Write(secondByte);

                    if (right != null)
                    {
                        NormalizedToBytes_16(right[i],
                                                k,
                                                    out firstByte,
                                                        out secondByte);

                        writer.Write(firstByte);
                        writer.Write(secondByte);
                    }
                }
            }
        }

        private static float BytesToNormalized_16(byte firstByte, byte secondByte)
        {
            // Joins a little-endian pair into a signed 16-bit value; bytes 0xFF, 0x3F give 16383,
            // which returns about 0.5013.
            short value = (short)((secondByte << 8) | firstByte);

            return value / 32678.0f;
        }

        private static void NormalizedToBytes_16(float value, float k,
                                                    out byte firstByte,
                                                        out byte secondByte)
        {
            // The cast truncates toward zero, so 0.25 × 65534 = 16383.5 becomes 16383, stored as
            // 0xFF then 0x3F. Negative values keep their sign bits, so -1 becomes 0xFF, 0xFF.
            short sample = (short)(value * k);

            firstByte = (byte)(sample & 0xff);
            secondByte = (byte)(sample >> 8);
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openSpeechWavToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openMusicWavToolStripMenuItem;
        /// <summary>
        /// Each viewer shows one track and supplies the pixelPerMillisecond and drawWavePosition
        /// calls used by the play line.
        /// </summary>
        private CustomWaveViewer speechWaveViewer;
        private System.Windows.Forms.Button speechPlaybtn;
        private System.Windows.Forms.Button speechStopbtn;
        private CustomWaveViewer musicWaveViewer;
        private System.Windows.Forms.Button musicPlaybtn;
        private System.Windows.Forms.Button musicStopbtn;
        private System.Windows.Forms.Label speechlbl;
        private System.Windows.Forms.Label musiclbl;
        private CustomWaveViewer shiftWaveViewer;
        private System.Windows.Forms.Button shiftPlaybtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button shiftStopbtn;
        private System.Windows.Forms.Button shiftSavebtn;
        private System.Windows.Forms.Button shiftbtn;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton onetotalrb;
        /// <summary>
        /// onerb and onetotalrb share groupBox1, so checking one clears the other.
        /// </summary>
        private System.Windows.Forms.RadioButton onerb;
        private System.Windows.Forms.Label processinglbl;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the menu, buttons, labels, chunk-size group and three viewers, and wires the
        /// Click handlers; onerb starts checked, so the per-second chunk size is the default.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openSpeechWavToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openMusicWavToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.speechPlaybtn = new System.Windows.Forms.Button();
            this.speechStopbtn = new System.Windows.Forms.Button();
            this.musicPlaybtn = new System.Windows.Forms.Button();
            this.musicStopbtn = new System.Windows.Forms.Button();
            this.speechlbl = new System.Windows.Forms.Label();
            this.musiclbl = new System.Windows.Forms.Label();
            this.shiftPlaybtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.shiftStopbtn = new System.Windows.Forms.Button();
            this.shiftSavebtn = new System.Windows.Forms.Button();
            this.shiftbtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.onetotalrb = new System.Windows.Forms.RadioButton();
            this.onerb = new System.Windows.Forms.RadioButton();
            this.processinglbl = new System.Windows.Forms.Label();
            this.shiftWaveViewer = new Speech2Music.CustomWaveViewer();
            this.musicWaveViewer = new Speech2Music.CustomWaveViewer();
            this.speechWaveViewer = new Speech2Music.CustomWaveViewer();
            this.menuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1306, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openSpeechWavToolStripMenuItem,
            this.openMusicWavToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openSpeechWavToolStripMenuItem
            // 
            this.openSpeechWavToolStripMenuItem.Name = "openSpeechWavToolStripMenuItem";
            this.openSpeechWavToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            this.openSpeechWavToolStripMenuItem.Text = "Open Speech Wav";
            this.openSpeechWavToolStripMenuItem.Click += new System.EventHandler(this.openSpeechWavToolStripMenuItem_Click);
            // 
            // openMusicWavToolStripMenuItem
            // 
            this.openMusicWavToolStripMenuItem.Name = "openMusicWavToolStripMenuItem";
            this.openMusicWavToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            this.openMusicWavToolStripMenuItem.Text = "Open Music Wav";
            this.openMusicWavToolStripMenuItem.Click += new System.EventHandler(this.openMusicWavToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // speechPlaybtn
            // 
            this.speechPlaybtn.Location = new System.Drawing.Point(129, 183);
            this.speechPlaybtn.Name = "speechPlaybtn";
            this.speechPlaybtn.Size = new System.Drawing.Size(75, 23);
            this.speechPlaybtn.TabIndex = 2;
            this.speechPlaybtn.Text = "Play";
            this.speechPlaybtn.UseVisualStyleBackColor = true;
            this.speechPlaybtn.Click += new System.EventHandler(this.speechPlaybtn_Click);
            // 
            // speechStopbtn
            // 
            this.speechStopbtn.Location = new System.Drawing.Point(210, 183);
            this.speechStopbtn.Name = "speechStopbtn";
            this.speechStopbtn.Size = new System.Drawing.Size(75, 23);
            this.speechStopbtn.TabIndex = 4;
            this.speechStopbtn.Text = "Stop";
            this.speechStopbtn.UseVisualStyleBackColor = true;
            this.speechStopbtn.Click += new System.EventHandler(this.speechStopbtn_Click);
            // 
            // musicPlaybtn
            // 
            this.musicPlaybtn.Location = new System.Drawing.Point(129, 382);
            this.musicPlaybtn.Name = "musicPlaybtn";
            this.musicPlaybtn.Size = new System.Drawing.Size(75, 23);
            this.musicPlaybtn.TabIndex = 6;
            this.musicPlaybtn.Text = "Play";
            this.musicPlaybtn.UseVisualStyleBackColor = true;
            this.musicPlaybtn.Click += new System.EventHandler(this.musicPlaybtn_Click);
            // 
            // musicStopbtn
            // 
            this.musicStopbtn.Location = new System.Drawing.Point(210, 382);
            this.musicStopbtn.Name = "musicStopbtn";
            this.musicStopbtn.Size = new System.Drawing.Size(75, 23);
            this.musicStopbtn.TabIndex = 8;
            this.musicStopbtn.Text = "Stop";
            this.musicStopbtn.UseVisualStyleBackColor = true;
            this.musicStopbtn.Click += new System.EventHandler(this.musicStopbtn_Click);
            // 
            // speechlbl
            // 
            this.speechlbl.AutoSize = true;
            this.speechlbl.Location = new System.Drawing.Point(12, 188);
            this.speechlbl.Name = "speechlbl";
            this.speechlbl.Size = new System.Drawing.Size(111, 13);
            this.speechlbl.TabIndex = 9;
            this.speechlbl.Text = "Speech Wav Actions:";
            // 
            // musiclbl
            // 
            this.musiclbl.AutoSize = true;
            this.musiclbl.Location = new System.Drawing.Point(12, 387);
            this.musiclbl.Name = "musiclbl";
            this.musiclbl.Size = new System.Drawing.Size(102, 13);
            this.musiclbl.TabIndex = 10;
            this.musiclbl.Text = "Music Wav Actions:";
            // 
            // shiftPlaybtn
            // 
            this.shiftPlaybtn.Location = new System.Drawing.Point(129, 585);
            this.shiftPlaybtn.Name = "shiftPlaybtn";
            this.shiftPlaybtn.Size = new System.Drawing.Size(75, 23);
            this.shiftPlaybtn.TabIndex = 13;
            this.shiftPlaybtn.Text = "Play";
            this.shiftPlaybtn.UseVisualStyleBackColor = true;
            this.shiftPlaybtn.Click += new System.EventHandler(this.shiftPlaybtn_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 590);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "Shift Wav Actions:";
            // 
            // shiftStopbtn
            // 
            this.shiftStopbtn.Location = new System.Drawing.Point(210, 585);
            this.shiftStopbtn.Name = "shiftStopbtn";
            this.shiftStopbtn.Size = new System.Drawing.Size(75, 23);
            this.shiftStopbtn.TabIndex = 15;
            this.shiftStopbtn.Text = "Stop";
            this.shiftStopbtn.UseVisualStyleBackColor = true;
            this.shiftStopbtn.Click += new System.EventHandler(this.shiftStopbtn_Click);
            // 
            // shiftSavebtn
            // 
            this.shiftSavebtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.shiftSavebtn.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.shiftSavebtn.Location = new System.Drawing.Point(291, 578);
            this.shiftSavebtn.Name = "shiftSavebtn";
            this.shiftSavebtn.Size = new System.Drawing.Size(75, 37);
            this.shiftSavebtn.TabIndex = 17;
            this.shiftSavebtn.Text = "Save";
            this.shiftSavebtn.UseVisualStyleBackColor = false;
            this.shiftSavebtn.Click += new System.EventHandler(this.shiftSavebtn_Click);
            // 
            // shiftbtn
            // 
            this.shiftbtn.BackColor = System.Drawing.Color.Purple;
            this.shiftbtn.ForeColor = System.Drawing.SystemColors.Info;
            this.shiftbtn.Location = new System.Drawing.Point(291, 382);
            this.shiftbtn.Name = "shiftbtn";
            this.shiftbtn.Size = new System.Drawing.Size(75, 37);
            this.shiftbtn.TabIndex = 18;
            this.shiftbtn.Text = "Shift";
            this.shiftbtn.UseVisualStyleBackColor = false;
            this.shiftbtn.Click += new System.EventHandler(this.shiftbtn_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.onetotalrb);
            this.groupBox1.Controls.Add(this.onerb);
            this.groupBox1.Location = new System.Drawing.Point(372, 378);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(218, 41);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Set Chunk Size:";
            // 
            // onetotalrb
            // 
            this.onetotalrb.AutoSize = true;
            this.onetotalrb.Location = new System.Drawing.Point(99, 16);
            this.onetotalrb.Name = "onetotalrb";
            this.onetotalrb.Size = new System.Drawing.Size(96, 17);
            this.onetotalrb.TabIndex = 1;
            this.onetotalrb.Text = "1 Total Sample";
            this.onetotalrb.UseVisualStyleBackColor = true;
            // 
            // onerb
            // 
            this.onerb.AutoSize = true;
            this.onerb.Checked = true;
            this.onerb.Location = new System.Drawing.Point(3, 16);
            this.onerb.Name = "onerb";
            this.onerb.Size = new System.Drawing.Size(90, 17);
            this.onerb.TabIndex = 0;
            this.onerb.TabStop = true;
            this.onerb.Text = "1 Per Second";
            this.onerb.UseVisualStyleBackColor = true;
            // 
            // processinglbl
            // 
            this.processinglbl.AutoSize = true;
            this.processinglbl.ForeColor = System.Drawing.Color.Red;
            this.processinglbl.Location = new System.Drawing.Point(614, 396);
            this.processinglbl.Name = "processinglbl";
            this.processinglbl.Size = new System.Drawing.Size(0, 13);
            this.processinglbl.TabIndex = 21;
            // 
            // shiftWaveViewer
            // 
            this.shiftWaveViewer.BackColor = System.Drawing.SystemColors.ControlDark;
            this.shiftWaveViewer.Location = new System.Drawing.Point(15, 429);
            this.shiftWaveViewer.Name = "shiftWaveViewer";
            this.shiftWaveViewer.PenColor = System.Drawing.Color.Purple;
            this.shiftWaveViewer.PenWidth = 1F;
            this.shiftWaveViewer.SamplesPerPixel = 128;
            this.shiftWaveViewer.Size = new System.Drawing.Size(1282, 150);
            this.shiftWaveViewer.StartPosition = ((long)(0));
            this.shiftWaveViewer.TabIndex = 12;
            this.shiftWaveViewer.WaveStream = null;
            // 
            // musicWaveViewer
            // 
            this.musicWaveViewer.BackColor = System.Drawing.SystemColors.ControlDark;
            this.musicWaveViewer.Location = new System.Drawing.Point(12, 226);
            this.musicWaveViewer.Name = "musicWaveViewer";
            this.musicWaveViewer.PenColor = System.Drawing.Color.Purple;
            this.musicWaveViewer.PenWidth = 1F;
            this.musicWaveViewer.SamplesPerPixel = 128;
            this.musicWaveViewer.Size = new System.Drawing.Size(1282, 150);
            this.musicWaveViewer.StartPosition = ((long)(0));
            this.musicWaveViewer.TabIndex = 5;
            this.musicWaveViewer.WaveStream = null;
            // 
            // speechWaveViewer
            // 
            this.speechWaveViewer.BackColor = System.Drawing.SystemColors.ControlDark;
            this.speechWaveViewer.Location = new System.Drawing.Point(12, 27);
            this.speechWaveViewer.Name = "speechWaveViewer";
            this.speechWaveViewer.PenColor = System.Drawing.Color.Purple;
            this.speechWaveViewer.PenWidth = 1F;
            this.speechWaveViewer.SamplesPerPixel = 128;
            this.speechWaveViewer.Size = new System.Drawing.Size(1282, 150);
            this.speechWaveViewer.StartPosition = ((long)(0));
            this.speechWaveViewer.TabIndex = 1;
            this.speechWaveViewer.WaveStream = null;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1306, 651);
            this.Controls.Add(this.processinglbl);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.shiftbtn);
            this.Controls.Add(this.shiftSavebtn);
            this.Controls.Add(this.shiftStopbtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.shiftPlaybtn);
            this.Controls.Add(this.shiftWaveViewer);
            this.Controls.Add(this.musiclbl);
            this.Controls.Add(this.speechlbl);
            this.Controls.Add(this.musicStopbtn);
            this.Controls.Add(this.musicPlaybtn);
            this.Controls.Add(this.musicWaveViewer);
            this.Controls.Add(this.speechStopbtn);
            this.Controls.Add(this.speechPlaybtn);
            this.Controls.Add(this.speechWaveViewer);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "Speech to Music";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when one exists, then lets the base form clean up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
