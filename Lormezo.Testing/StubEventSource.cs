namespace Lormezo.Testing
{
    /// <summary>Simulates an <see cref="IEventSource"/>.</summary>
    internal sealed class StubEventSource : IEventSource
    {
        /// <summary>Initializes this event source.</summary>
        /// <param name="frameClock">Supplies event timestamps.</param>
        internal StubEventSource(FrameClock frameClock) => this._frameClock = frameClock;
        /// <summary>Queues a resize for the next processed batch.</summary>
        /// <param name="window">The window to resize.</param>
        internal void QueueResize(StubWindow window)
        {
            // A window is queued at most once, so several resizes before Process give a single
            // pair of events.
            if (!this._resizedWindows.Contains(window))
            {
                this._resizedWindows.Add(window);
            }
        }
        /// <inheritdoc />
        public void Process()
        {
            // No queued resizes means no events and no timestamp read.
            if (this._resizedWindows.Count == 0)
            {
                return;
            }
            // The queue is copied and cleared before the handlers run, so a resize queued from a
            // handler waits for the next Process instead of changing the list being walked.
            StubWindow[] windows = [.. this._resizedWindows];
            this._resizedWindows.Clear();
            // One timestamp for the whole batch, so every window's events in it share the same
            // time.
            ulong timestamp = this._frameClock.ElapsedNanoseconds;
            foreach (StubWindow window in windows)
            {
                // Pixel size is reported before scale for each window, and every resize raises
                // both.
                window.OnPixelSizeChanged(timestamp);
                window.OnScaleChanged(timestamp);
            }
        }
        /// <summary>Supplies event timestamps.</summary>
        private readonly FrameClock _frameClock;
        /// <summary>The windows with queued resizes.</summary>
        private readonly List<StubWindow> _resizedWindows = [];
    }
}
