/*
 * Declares refresh with and without a force flag, sync suspend and perform, and read bracketing.
 */
using System;

namespace Syromex.IOSDatabase.Photos
{
    public interface IBatchDB
    {
        bool Refresh(IProgress progress);

        bool Refresh(bool force, IProgress progress);

        void SuspendSync();

        void PerformSync();

        bool HasOperation { get; }

        void BeginRead();

        void EndRead();
    }
}
