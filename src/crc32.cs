using System;

namespace spv40_odt
{
    /// <summary>
    /// Standard CRC-32 (reflected, polynomial 0xEDB88320, initial value and final xor 0xFFFFFFFF),
    /// used for the header and body check values of message frames.
    /// </summary>
    class crc32
    {
        public static UInt32 crc_calcu(byte[] datas)
        {
            UInt32 crc = 0xFFFFFFFF;
            foreach (byte b in datas)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
