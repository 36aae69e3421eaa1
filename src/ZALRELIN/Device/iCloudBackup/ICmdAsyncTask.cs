using System;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Represents a command which can be an asynchronous task with synchronization capabilities.
    /// </summary>
    public interface ICmdAsyncTask : IAsyncTask, ICommand
    {
        /// <summary>
        /// Occurs once before the command is executed.
        /// </summary>
        event EventHandler Executing;

        /// <summary>
        /// Occurs once after command is executed.
        /// </summary>
        event EventHandler Executed;

        /// <summary>
        /// Occurs once after command is completed.
        /// </summary>
        event EventHandler Complete;
    }
}
