/*
 * Simulates a cursor service for tests without any real cursors. Each created cursor gets a
 * distinct fake handle from a counter and is kept in a set, so that destroying it or disposing the
 * service can invalidate it. Visibility is only a stored flag, and SetCursor and ResetCursor only
 * check their arguments and state. Once disposed, the visibility property, cursor creation,
 * SetCursor and ResetCursor throw ObjectDisposedException.
 */
using System.Threading;
using Lormezo.Input;
using XdlSharp;
namespace Lormezo.Testing
{
    /// <summary>Simulates an <see cref="ICursorService" />.</summary>
    internal sealed class StubCursorService : ICursorService, ICursorOwner, IDisposable
    {
        /// <inheritdoc />
        public bool IsCursorVisible
        {
            get
            {
                ObjectDisposedException.ThrowIf(this._disposed, this);
                return this._cursorVisible;
            }
            set
            {
                ObjectDisposedException.ThrowIf(this._disposed, this);
                this._cursorVisible = value;
            }
        }
        /// <inheritdoc />
        public Cursor CreateSystemCursor(SystemCursor shape)
        {
            ObjectDisposedException.ThrowIf(this._disposed, this);
            // Enum.IsDefined rejects values cast from integers that match no declared member, such
            // as (SystemCursor)999.
            if (!Enum.IsDefined(shape))
            {
                throw new ArgumentOutOfRangeException(nameof(shape), shape, "Unknown system cursor.");
            }
            return this.Track();
        }
        /// <inheritdoc />
        public Cursor CreateCursor(Content.Image image, Vector2Int hotspot)
        {
            ArgumentNullException.ThrowIfNull(image);
            // The image becomes a single frame with zero duration, so it passes through the same
            // checks as the frame-span overload.
            CursorFrame frame = new(image, TimeSpan.Zero);
            return this.CreateCursor(new ReadOnlySpan<CursorFrame>(in frame), hotspot);
        }
        /// <inheritdoc />
        public Cursor CreateCursor(ReadOnlySpan<CursorFrame> frames, Vector2Int hotspot)
        {
            ObjectDisposedException.ThrowIf(this._disposed, this);
            // The returned durations are discarded, so only an exception thrown by this call has
            // any effect here.
            CursorService.GetFrameDurations(frames, hotspot);
            return this.Track();
        }
        /// <inheritdoc />
        public void SetCursor(Cursor cursor)
        {
            ArgumentNullException.ThrowIfNull(cursor);
            ObjectDisposedException.ThrowIf(this._disposed, this);
            // Ownership is compared by reference, so a cursor from another service instance is
            // rejected even if it looks the same.
            if (!ReferenceEquals(cursor.Owner, this))
            {
                throw new ArgumentException("The cursor was created by another cursor service.", nameof(cursor));
            }
            // This runs after the ownership check, so a disposed cursor from another service
            // raises ArgumentException rather than ObjectDisposedException.
            ObjectDisposedException.ThrowIf(cursor.IsDisposed, cursor);
        }
        /// <inheritdoc />
        public void ResetCursor() => ObjectDisposedException.ThrowIf(this._disposed, this);
        /// <inheritdoc />
        void ICursorOwner.Destroy(Cursor cursor)
        {
            // A cursor that already reports disposed returns early, so a second destroy neither
            // invalidates it again nor touches the set.
            if (cursor.IsDisposed)
            {
                return;
            }
            cursor.Invalidate();
            this._cursors.Remove(cursor);
        }
        /// <inheritdoc />
        public void Dispose()
        {
            if (this._disposed)
            {
                return;
            }
            foreach (Cursor cursor in this._cursors)
            {
                cursor.Invalidate();
            }
            this._cursors.Clear();
            this._disposed = true;
        }
        /// <summary>Tracks a cursor.</summary>
        private unsafe Cursor Track()
        {
            // The counter value is cast to a pointer as the handle, so the first cursor gets 1 and
            // the next 2, keeping handles distinct and nonzero.
            Pointer<SDL_Cursor> handle = (SDL_Cursor*)Interlocked.Increment(ref this._lastHandle);
            Cursor cursor = new(this, handle);
            this._cursors.Add(cursor);
            return cursor;
        }
        /// <summary>Gets or sets the most recent handle.</summary>
        private long _lastHandle;
        /// <summary>The created cursors.</summary>
        private readonly HashSet<Cursor> _cursors = [];
        /// <summary>Gets or sets a value indicating whether the cursor is visible.</summary>
        private bool _cursorVisible = true;
        /// <summary>Gets or sets a value indicating whether this service was disposed.</summary>
        private bool _disposed;
    }
}
