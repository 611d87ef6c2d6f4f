// Stand-in for NAudio's DirectSoundOut, which needs DirectSound (dsound.dll); the machines that
// run this have no sound device. The project file compiles it only where the build is not on
// Windows. Play takes the samples on a thread of its own at the pace of the stream's bytes per
// second, as a device does, and drops them; Pause holds, Stop ends, Dispose stops.
using System;
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
    public class DirectSoundOut : IDisposable
    {
        private IWaveProvider provider;
        private Thread thread;
        private readonly Stopwatch clock = new Stopwatch();
        private volatile PlaybackState playbackState = PlaybackState.Stopped;

        public PlaybackState PlaybackState
        {
            get { return playbackState; }
        }

        public void Init(IWaveProvider waveProvider)
        {
            provider = waveProvider;
        }

        public void Play()
        {
            bool idle = thread == null || !thread.IsAlive;
            if (idle)
                clock.Reset();
            playbackState = PlaybackState.Playing;
            clock.Start();
            if (idle)
            {
                thread = new Thread(Pump) { IsBackground = true };
                thread.Start();
            }
        }

        public void Pause()
        {
            playbackState = PlaybackState.Paused;
            clock.Stop();
        }

        public void Stop()
        {
            playbackState = PlaybackState.Stopped;
            if (thread != null)
                thread.Join();
            thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Pump()
        {
            WaveFormat format = provider.WaveFormat;
            // About 10 ms a read, in whole blocks.
            byte[] buffer = new byte[Math.Max(format.AverageBytesPerSecond / 100 / format.BlockAlign, 1) * format.BlockAlign];
            long taken = 0;

            while (playbackState != PlaybackState.Stopped)
            {
                if (playbackState == PlaybackState.Playing &&
                    taken < clock.Elapsed.TotalSeconds * format.AverageBytesPerSecond)
                {
                    int read = provider.Read(buffer, 0, buffer.Length);
                    if (read == 0)
                        playbackState = PlaybackState.Stopped;
                    taken += read;
                }
                else
                    Thread.Sleep(1);
            }
        }
    }
}
