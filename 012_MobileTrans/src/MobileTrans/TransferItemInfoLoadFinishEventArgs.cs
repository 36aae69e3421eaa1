/*
 * Carries the result of loading transfer items for one content type. It holds the loaded list and
 * the device as untyped objects, plus the content type and a total count. All four are fixed at
 * construction and exposed through read-only properties.
 */
using System;



namespace MobileTrans
{
    public class TransferItemInfoLoadFinishEventArgs : EventArgs
    {
        private object _itemList;
        private object _devive;
        private MobileTrans.UI.TransferContent _contentType;
        private int _count;

        /// <summary>
        /// Stores its arguments as given, with no checks. TransferItemList and Device may therefore
        /// be null, and handlers must cast them to the types they expect.
        /// </summary>
        public TransferItemInfoLoadFinishEventArgs(object itemList, object mobileDevice,
            MobileTrans.UI.TransferContent type, int totalCount)
        {
            _itemList = itemList;
            _devive = mobileDevice;
            _contentType = type;
            _count = totalCount;
        }

        public object TransferItemList
        {
            get
            {
                return _itemList;
            }
        }

        public object Device
        {
            get
            {
                return _devive;
            }
        }

        public MobileTrans.UI.TransferContent KTransferContent_Type
        {
            get
            {
                return _contentType;
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
        }
    }
}
