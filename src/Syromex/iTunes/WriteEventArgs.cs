/*
 * Carries the BinaryWriter to WriteEvent handlers so they can emit a node's bytes themselves.
 */
namespace Syromex.iTunes
{
    using System;
    using System.IO;

    public class WriteEventArgs : EventArgs
    {
        BinaryWriter writer;

        public WriteEventArgs(BinaryWriter writer) => this.writer = writer;

        public BinaryWriter Writer => writer;
    }
}
