/*
 * Declares the cdecl callback signature that native conversion code uses to report a task index, a
 * progress value and a step code.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void ConvertNotificationCallback(int taskIndex, int progressVal, int lparam);

}
