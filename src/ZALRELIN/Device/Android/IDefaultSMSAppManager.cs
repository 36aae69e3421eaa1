/*
 * Gets or sets DefaultSmsApp and IsDefaultSmsApp; SupportDefaultSmsApp is read-only.
 */
namespace ZALRELIN.Device.Android
{
    public interface IDefaultSMSAppManager
    {
        string DefaultSmsApp { get; set; }

        bool IsDefaultSmsApp { get; set; }

        bool SupportDefaultSmsApp { get; }
    }
}
