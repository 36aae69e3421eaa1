namespace Syromex.iTunes
{
    using System;

    /// <summary>
    /// Carries the child node a container added or removed.
    /// </summary>
    public class NodeEventArgs : EventArgs
    {
        INode node;

        public NodeEventArgs(INode node) => this.node = node;

        public INode Node => node;
    }
}
