// Stand-in for NAudio's MediaFoundationResampler, which needs Windows' Media Foundation
// (mfplat.dll). The project file compiles it only where the build is not on Windows. It has only
// what StereoToMono uses, and converts through NAudio's own managed sample providers: to samples,
// to mono where the source has two channels, resampled where the rates differ, then to 16-bit.
using System;
using NAudio.Wave.SampleProviders;

namespace NAudio.Wave
{
    public class MediaFoundationResampler : IWaveProvider, IDisposable
    {
        private readonly IWaveProvider output;

        public MediaFoundationResampler(IWaveProvider sourceProvider, WaveFormat outputFormat)
        {
            ISampleProvider samples = sourceProvider.ToSampleProvider();

            if (samples.WaveFormat.Channels == 2 && outputFormat.Channels == 1)
                samples = new StereoToMonoSampleProvider(samples);
            if (samples.WaveFormat.SampleRate != outputFormat.SampleRate)
                samples = new WdlResamplingSampleProvider(samples, outputFormat.SampleRate);

            output = new SampleToWaveProvider16(samples);
        }

        public WaveFormat WaveFormat
        {
            get { return output.WaveFormat; }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return output.Read(buffer, offset, count);
        }

        public void Dispose()
        {
        }
    }
}
