/*
 * Immutable event data that pairs a transfer item with the state it left and the state it entered,
 * set once in the constructor and read through getters.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;

    /// <summary>
    /// TransferItemState状态更改事件的自定义Event，可根据改变的状态类型分析旧状态。新状态。
    /// </summary>
    class TransferStateChangedEventArgs : EventArgs
    {
        TransferItem item;
        TransferState oldState;
        TransferState newState;
        public TransferStateChangedEventArgs(TransferItem item, TransferState oldState, TransferState newState)
        {
            this.item = item;
            this.oldState = oldState;
            this.newState = newState;
        }
        public TransferItem Item { get { return item; } }
        public TransferState OldState { get { return oldState; } }
        public TransferState NewState { get { return newState; } }
    }
}
