/*
 * File operation codes for protocol packets, written as a mix of decimal and hex literals and
 * carrying no Flags attribute.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum FileAction
    {
        none = 0,
        /// <summary>
        /// md5 is decimal 40, which is 0x28, just below seek at 0x29 = 41; check both notations
        /// before adding a value so that no two members collide.
        /// </summary>
        md5 = 40,
        add = 1, 
        remove = 2, 
        update = 4, 
        dir = 8, 
        read = 0x10, 
        write = 0x11, 
        path = 0x12, 
        rename = 20, 
        create = 0x18, 
        terminate = 0x20, 
        del = 0x21, 
        prop = 0x22, 
        length = 0x23, 
        thumbnail = 0x24, 
        bind = 0x25, 
        unbind = 0x26, 
        seek = 0x29,
        copy = 0x30, 
        move = 0x31, 
        search = 50, 
        updateid = 0x33, 
        mmspart = 0x34, 
        bindmms = 0x35, 
        initmms = 0x36
    }
}
