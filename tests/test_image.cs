/*
 * Helpers for the tests: build lays out a firmware image with a header, file table, build strings
 * and file data, random makes repeatable data from a seed, and save writes bytes to a fresh temp
 * file and returns its path.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace spv40_odt.Tests
{
    /// <summary>
    /// Builds firmware images in the layout spv_app.try_decode reads: header at 0x4-0x1c, file
    /// table at 0x20, build date and time strings at 0x100 and 0x120, file data at addr &amp; 0xFFFFFF.
    /// </summary>
    static class test_image
    {
        public const string date = "Dec 13 2026";
        public const string time = "15:00:00";

        public static byte[] build(byte low_flag, params (string name, uint addr, byte[] data)[] files)
        {
            // The image runs to the furthest file end, and at least 4096 bytes; e.g. a 3000-byte
            // file at 0x48001000 ends at 0x1000 + 3000 = 7096.
            int end = files.Select(f => (int)(f.addr & 0xFFFFFF) + f.data.Length).Concat(new[] { 4096 }).Max();
            byte[] img = new byte[end];
            put(img, 0x4, 0x40565053);
            // low_flag fills only the lowest byte.
            put(img, 0xC, 0x4F414D00u | low_flag);
            // The low 24 bits of these two values are 0x100 and 0x120, where the date and time
            // strings are copied.
            put(img, 0x14, 0x48000100);
            put(img, 0x18, 0x48000120);
            put(img, 0x1C, (uint)files.Length);
            Encoding.ASCII.GetBytes(date).CopyTo(img, 0x100);
            Encoding.ASCII.GetBytes(time).CopyTo(img, 0x120);
            for (int i = 0; i < files.Length; i++)
            {
                // Each table entry takes 16 bytes from 32 + 16 * i: name, then the address at +4
                // and the length at +8.
                Encoding.ASCII.GetBytes(files[i].name).CopyTo(img, 32 + i * 16);
                put(img, 32 + i * 16 + 4, files[i].addr);
                put(img, 32 + i * 16 + 8, (uint)files[i].data.Length);
                files[i].data.CopyTo(img, (int)(files[i].addr & 0xFFFFFF));
            }
            return img;
        }

        public static void put(byte[] img, int offset, uint value)
        {
            // BitConverter uses the host's byte order, little-endian on the usual hosts.
            BitConverter.GetBytes(value).CopyTo(img, offset);
        }

        public static byte[] random(int length, int seed)
        {
            var data = new byte[length];
            // The same seed gives the same bytes on the same runtime.
            new Random(seed).NextBytes(data);
            return data;
        }

        public static string save(byte[] img)
        {
            // A GUID name keeps files apart; they are not deleted here.
            string path = Path.Combine(Path.GetTempPath(), "spv40_" + Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, img);
            return path;
        }
    }
}
