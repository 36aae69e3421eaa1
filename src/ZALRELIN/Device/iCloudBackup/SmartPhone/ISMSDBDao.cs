using System.Security.Cryptography;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iCloudBackup.SmartPhone
{
    /// <summary>
    /// Reads text messages from the database found at SmsDBPath.
    /// </summary>
    public interface ISMSDBDao
    {
        /// <summary>
        /// 获得短信的总数
        /// </summary>
        /// <returns></returns>
        int GetSMSCount();

        /// <summary>
        /// Gets sms total size.
        /// </summary>
        /// <returns>SMS total size</returns>
        long GetSMSSize();

        /// <summary>
        /// 获得所有短信线程
        /// </summary>
        /// <returns></returns>
        SmsDBThread[] GetThreads();

        /// <summary>
        /// A thread is picked by its id together with the room name and service, not by id alone.
        /// </summary>
        SmsDBThread GetThread(int id, string roomname, SmsDBServiceType service);
        /// <summary>
        /// 获取指定线程下的短信
        /// </summary>
        /// <param name="threadId"></param>
        /// <param name="roomname">chat_identifier</param>
        /// <returns></returns>
        SmsDBItem[] GetThreadItems(int threadId, string roomname, SmsDBServiceType service);

        /// <summary>
        /// 获得所有短信
        /// </summary>
        /// <returns></returns>
        SmsDBItem[] GetItems();

        /// <summary>
        /// 根据ID获得一个短信
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        SmsDBItem GetItem(int id);

        /// <summary>
        /// Path of the message database file that the other members read from.
        /// </summary>
        string SmsDBPath { get; }
    }
}
