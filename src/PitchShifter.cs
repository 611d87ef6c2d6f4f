using NAudio.Dsp;

namespace Speech2Music
{
    /// <summary>
    /// Shifts the pitch of a block of samples in place, handing on to NAudio's SmbPitchShifter.
    /// </summary>
    public static class PitchShifter
    {
        /// <summary>
        /// Shifts indata by the factor pitchShift (2 is an octave up, 0.5 an octave down). Each
        /// call starts from a fresh shifter, because each call processes a whole block.
        /// </summary>
        public static void PitchShift(float pitchShift, long numSampsToProcess, long fftFrameSize,
                                        long osamp, float sampleRate, float[] indata)
        {
            new SmbPitchShifter().PitchShift(pitchShift, numSampsToProcess, fftFrameSize, osamp, sampleRate, indata);
        }
    }
}
