/*
 * Stateless conversion helpers for the device database code. Two DateTime converters leave
 * DateTime.MinValue untouched as a "no value" marker. Two pairs of switch mappings translate
 * between the database SMS enums (SmsDBType, SmsDBSendState) and the ZALRELIN.Device interface
 * enums. Each pair is the inverse of the other for its named members, so a named value survives a
 * round trip, while an unnamed value collapses to the fallback. No state is shared and the calls
 * need no particular order.
 */
using System;
using ZALRELIN.Device;

namespace Syromex.IOSDatabase.Photos
{
    public static class Util
    {
        /// <summary>
        /// 把本地时间转换成UTC时间
        /// </summary>
        /// <param name="value">Loacl Time</param>
        /// <returns>UTC Time</returns>
        public static DateTime LocalToUtc(DateTime value)
        {
            // ToUniversalTime treats a Local or Unspecified Kind as local time and returns a
            // Utc-kind value as it is; for example, 12:00 local on a UTC+8 machine gives 04:00
            // UTC. The MinValue check keeps the marker exact instead of shifting it.
            if (value != DateTime.MinValue)
                return value.ToUniversalTime();

            return value;
        }

        /// <summary>
        /// DateTime.MinValue passes through unchanged so the "no value" sentinel survives
        /// conversion.
        /// </summary>
        public static DateTime UtcToLocal(DateTime value)
        {
            // ToLocalTime treats an Unspecified Kind as UTC and returns a Local-kind value
            // unchanged; for example, 04:00 UTC on a UTC+8 machine gives 12:00.
            if (value != DateTime.MinValue)
                return value.ToLocalTime();

            return value;
        }

        /// <summary>
        /// Unknown database types fall back to Sms.
        /// </summary>
        public static ZALRELIN.Device.SmsType ChangeDBSmsTypeToInterfaceSmsType(SmsDBType smsDBType)
        {
            // Example: SmsDBType.MMS gives SmsType.Mms, and ChangeSmsTypeToDBSmsType turns that
            // back into MMS. An integer cast to SmsDBType that matches no named member lands in
            // default, so after a round trip it comes back as SMS.
            switch (smsDBType)
            {
                case SmsDBType.SMS:
                    return ZALRELIN.Device.SmsType.Sms;
                case SmsDBType.MMS:
                    return ZALRELIN.Device.SmsType.Mms;
                case SmsDBType.IMessage:
                    return ZALRELIN.Device.SmsType.IMessage;
                default:
                    return ZALRELIN.Device.SmsType.Sms;
            }
        }

        /// <summary>
        /// Unknown interface types fall back to SMS, matching the reverse mapping.
        /// </summary>
        public static SmsDBType ChangeSmsTypeToDBSmsType(ZALRELIN.Device.SmsType smsType)
        {
            switch (smsType)
            {
                case ZALRELIN.Device.SmsType.Sms:
                    return SmsDBType.SMS;
                case ZALRELIN.Device.SmsType.Mms:
                    return SmsDBType.MMS;
                case ZALRELIN.Device.SmsType.IMessage:
                    return SmsDBType.IMessage;
                default:
                    return SmsDBType.SMS;
            }
        }

        /// <summary>
        /// Unmapped states fall back to None. Keep this switch and the reverse switch in step when
        /// states are added.
        /// </summary>
        public static ZALRELIN.Device.SmsSendState ChangeDBSmsSendStateToInterfaceSmsSendState(SmsDBSendState state)
        {
            // The member names differ on two lines, Fail to Failed and InBox to Inbox. All seven
            // named states map one to one, so converting back with
            // ChangeSmsSendStateToSmsDBSendState returns the original value.
            switch (state)
            {
                case SmsDBSendState.Draft:
                    return ZALRELIN.Device.SmsSendState.Draft;
                case SmsDBSendState.Fail:
                    return ZALRELIN.Device.SmsSendState.Failed;
                case SmsDBSendState.InBox:
                    return ZALRELIN.Device.SmsSendState.Inbox;
                case SmsDBSendState.None:
                    return ZALRELIN.Device.SmsSendState.None;
                case SmsDBSendState.Pending:
                    return ZALRELIN.Device.SmsSendState.Pending;
                case SmsDBSendState.Sending:
                    return ZALRELIN.Device.SmsSendState.Sending;
                case SmsDBSendState.Sent:
                    return ZALRELIN.Device.SmsSendState.Sent;
                default:
                    return ZALRELIN.Device.SmsSendState.None;
            }
        }

        /// <summary>
        /// Reverse of ChangeDBSmsSendStateToInterfaceSmsSendState; unmapped states give None.
        /// </summary>
        public static SmsDBSendState ChangeSmsSendStateToSmsDBSendState(ZALRELIN.Device.SmsSendState state)
        {
            // The cases are in a different order from the forward switch, but each pair matches
            // it: Failed gives Fail and Inbox gives InBox.
            switch (state)
            {
                case ZALRELIN.Device.SmsSendState.Sent:
                    return SmsDBSendState.Sent;
                case ZALRELIN.Device.SmsSendState.Sending:
                    return SmsDBSendState.Sending;
                case ZALRELIN.Device.SmsSendState.Pending:
                    return SmsDBSendState.Pending;
                case ZALRELIN.Device.SmsSendState.None:
                    return SmsDBSendState.None;
                case ZALRELIN.Device.SmsSendState.Inbox:
                    return SmsDBSendState.InBox;
                case ZALRELIN.Device.SmsSendState.Failed:
                    return SmsDBSendState.Fail;
                case ZALRELIN.Device.SmsSendState.Draft:
                    return SmsDBSendState.Draft;
                default:
                    return SmsDBSendState.None;
            }
        }
    }
}
