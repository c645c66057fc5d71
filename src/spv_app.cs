/*
 * Parses an application image held in memory. It checks the size and two header markers, reads
 * header words at fixed offsets, builds one bin_file per table entry, and extracts the
 * NUL-terminated build date and time strings. Addresses stored in the image become offsets by
 * keeping their low 24 bits. The string overload only loads a file and passes its bytes to the
 * array overload. Both return 0 on success and -1 when a decode is rejected or fails, leaving any
 * fields already set in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace spv40_odt
{
    class spv_app
    {
        /// <summary>
        /// Expected word at offset 4; any other value rejects the image.
        /// </summary>
        readonly uint const_tag_magic = 0x40565053;

        public byte[] app_datas;
        public uint app_size;

        public uint tag_magic;           /* 0x4  */
        public uint encrypt_addr;        /* 0x8  */
        public uint user_flag;           /* 0xc  */
        public uint encrypt_size;        /* 0x10 */
        public uint build_date_addr;     /* 0x14 */
        public uint build_time_addr;     /* 0x18 */

        public string build_date;
        public string build_time;

        public uint num_of_bin_files;       /* 0x1c */
        public bin_file[] bin_files;

        /* here: bin files info's */
        /* struct sbin_file[]  */

        /* file1 data */
        /* file2 data */
        /* ...        */

        public int try_decode(byte[] bin)
        {
            // Images under 4096 bytes are rejected before any field is read, which also keeps the
            // fixed header offsets in range.
            if (bin.Length < 4096)
            {
                Debug.WriteLine("Program size less than 4096 bytes!\r\n");
                return -1;
            }

            app_datas = bin;
            app_size = (UInt32)app_datas.Length;

            tag_magic = BitConverter.ToUInt32(app_datas, 4);
            if(tag_magic != const_tag_magic)
            {
                Debug.WriteLine("Program tag_magic error!\r\n");
                return -1;
            }

            encrypt_addr = BitConverter.ToUInt32(app_datas, 8);
            user_flag = BitConverter.ToUInt32(app_datas, 12);

            // Only the top 24 bits are compared; the low byte of user_flag may hold any value.
            if ((user_flag & 0xffffff00) != 0x4F414D00)
            {
                Debug.WriteLine("Program user_flag error!\r\n");
                return -1;
            }

            encrypt_size = BitConverter.ToUInt32(app_datas, 16);
            build_date_addr = BitConverter.ToUInt32(app_datas, 20);
            build_time_addr = BitConverter.ToUInt32(app_datas, 24);
            num_of_bin_files = BitConverter.ToUInt32(app_datas, 28);
            bin_files = new bin_file[num_of_bin_files];
            try
            {
                // Entry i occupies 16 bytes at 32 + i*16: 4 name bytes, then addr, size and
                // check_sum, so entry 1 is bytes 48..63. A table running past the end makes
                // BitConverter throw, and the catch turns that into -1.
                for (int i = 0; i < num_of_bin_files; i++)
                {
                    bin_file file = new bin_file();

                    // NULs are trimmed from both ends, so a zero-padded short name comes out with
                    // fewer than 4 characters.
                    file.name = Encoding.ASCII.GetString(app_datas, 32 + i * 16, 4).Trim((char)0);
                    file.addr = BitConverter.ToUInt32(app_datas, 32 + i * 16 + 4);
                    file.size = BitConverter.ToUInt32(app_datas, 32 + i * 16 + 8);
                    file.check_sum = BitConverter.ToUInt32(app_datas, 32 + i * 16 + 12);
                    // Masking keeps the low 24 bits as a file offset, so addr 0x10002000 maps to
                    // 0x2000 = 8192. Skip and Take return fewer bytes, rather than failing, when
                    // the range runs past the end.
                    file.data = app_datas.Skip((int)file.addr & 0xffffff).Take((int)file.size).ToArray();

                    bin_files[i] = file;
                }
            }
            catch (Exception ep)
            {
                Console.WriteLine(ep.Message);
                return -1;
            }

            List<byte> date_bytes = new List<byte>();
            // Uses the same 24-bit masking as the entries; bytes are copied up to, not including,
            // the NUL terminator.
            int offset = (int)build_date_addr & 0xffffff;
            // A string that starts past the end or has no NUL before the end makes the image bad.
            if (offset >= app_datas.Length || Array.IndexOf(app_datas, (byte)0, offset) < 0) return -1;
            while(app_datas[offset] != 0)
            {
                date_bytes.Add(app_datas[offset]);
                offset++;
            }

            build_date = Encoding.ASCII.GetString(date_bytes.ToArray());

            List<byte> time_bytes = new List<byte>();
            offset = (int)build_time_addr & 0xffffff;
            if (offset >= app_datas.Length || Array.IndexOf(app_datas, (byte)0, offset) < 0) return -1;
            while (app_datas[offset] != 0)
            {
                time_bytes.Add(app_datas[offset]);
                offset++;
            }

            build_time = Encoding.ASCII.GetString(time_bytes.ToArray());

            return 0;
        }

        public int try_decode(string file_name)
        {
            byte[] datas;

            try
            {
                // Reads the whole file through the reader's base stream into one array; an open or
                // read failure prints the message and returns -1.
                using (StreamReader sr = new StreamReader(file_name))
                {
                    datas = new byte[sr.BaseStream.Length];
                    sr.BaseStream.Read(datas, 0, datas.Length);
                }
            }
            catch(Exception ep)
            {
                Console.WriteLine(ep.Message);
                return -1;
            }

            return try_decode(datas);
        }
    }
}
