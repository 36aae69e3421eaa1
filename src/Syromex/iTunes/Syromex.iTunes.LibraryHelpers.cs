/*
 * Declares sender-plus-arguments handler types for node events and write events.
 */
namespace Syromex.iTunes
{
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public delegate void WriteEventHandler(object sender, WriteEventArgs e);
}
