/*
 * Declares the native entry points of spv40_hid.dll through P/Invoke with the cdecl calling
 * convention, so the DLL must be loadable when a call is first made. odt_transmit uses the read
 * and write calls and treats a 0 return as success.
 */
using System;
using System.Runtime.InteropServices;

namespace spv40_odt
{
    class spv40_hid
    {
        [DllImport("spv40_hid.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int spv40_hid_init();

        [DllImport("spv40_hid.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int spv40_hid_deinit();

        [DllImport("spv40_hid.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int spv40_hid_open(UInt16 vid, UInt16 pid);

        /// <summary>
        /// pbuf is a caller-owned buffer of at least buf_len bytes; actual_len is written back
        /// through the ref.
        /// </summary>
        [DllImport("spv40_hid.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int spv40_hid_read(byte[] pbuf, int buf_len, ref int actual_len, int timeout);

        [DllImport("spv40_hid.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int spv40_hid_write(byte[] pbuf, int buf_len, ref int actual_len, int timeout);

        [DllImport("spv40_hid.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int spv40_hid_close();
    }
}
