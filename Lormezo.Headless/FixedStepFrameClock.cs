namespace Lormezo.Headless
{
    /// <summary>
    /// Frame clock that advances by a fixed 30 Hz step every frame, independent of wall time.
    /// Used by headless runs so simulation runs identically per frame regardless of machine speed.
    /// </summary>
    internal sealed class FixedStepFrameClock : LormezoFrameClock
    {
        /// <summary>
        /// The fixed advance applied per frame (1/30 second, in nanoseconds).
        /// </summary>
        public const ulong StepNanoseconds = 33_333_334;

        /// <summary>
        /// The first frame reports zero elapsed time and zero delta, so stepping starts from the
        /// second frame.
        /// </summary>
        internal override void StartFrame()
        {
            if (this.FrameNumber is 0)
            {
                this.AdvanceFrame(0, 0d);
                return;
            }

            this.AdvanceFrame(this.ElapsedNanoseconds + StepNanoseconds, 0.033333334);
        }

        /// <summary>
        /// Pause and Resume do nothing because time advances only when a frame starts, never with
        /// wall time.
        /// </summary>
        internal override void Pause()
        {
        }

        internal override void Resume()
        {
        }
    }
}
