/*
 * Checks spv_app.try_decode against images made by test_image, both the fields it reads and the
 * images it refuses, and checks that app_info_edit shows a saved image and, on OK, rewrites only
 * bytes 0xC to 0xF of the file. try_decode is given a byte array in some tests and a file path in
 * others.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace spv40_odt.Tests
{
    public class spv_app_tests
    {
        /// <summary>
        /// Fixed seeds make these shared arrays identical on every run.
        /// </summary>
        static readonly byte[] cpu = test_image.random(3000, 1);
        static readonly byte[] res = test_image.random(100, 2);

        static byte[] good_image()
        {
            // The low flag byte is 0x10.
            return test_image.build(0x10, ("CPU", 0x48001000, cpu), ("RES", 0x48002000, res));
        }

        [Fact]
        public void try_decode_reads_header_files_and_build_strings()
        {
            var app = new spv_app();

            Assert.Equal(0, app.try_decode(good_image()));
            // 0x4F414D00 | 0x10, the value test_image.build stores at 0xC.
            Assert.Equal(0x4F414D10u, app.user_flag);
            Assert.Equal(2u, app.num_of_bin_files);
            Assert.Equal("CPU", app.bin_files[0].name);
            Assert.Equal(0x48001000u, app.bin_files[0].addr);
            Assert.Equal(cpu, app.bin_files[0].data);
            Assert.Equal("RES", app.bin_files[1].name);
            Assert.Equal(res, app.bin_files[1].data);
            Assert.Equal(test_image.date, app.build_date);
            Assert.Equal(test_image.time, app.build_time);
        }

        [Fact]
        public void try_decode_refuses_short_images_and_wrong_tags()
        {
            byte[] wrong_magic = good_image();
            // Byte 4 lies in the word written at 0x4, and byte 0xD in the second byte of
            // user_flag.
            wrong_magic[4] ^= 1;
            byte[] wrong_flag = good_image();
            wrong_flag[0xD] ^= 1;

            // An image one byte shorter than the 4096 that build pads to is refused.
            Assert.Equal(-1, new spv_app().try_decode(good_image().Take(4095).ToArray()));
            Assert.Equal(-1, new spv_app().try_decode(wrong_magic));
            Assert.Equal(-1, new spv_app().try_decode(wrong_flag));
        }

        [Fact]
        public void app_info_edit_shows_the_image_and_writes_only_the_flag()
        {
            byte[] before = good_image();
            string path = test_image.save(before);
            var dialog = new app_info_edit();
            dialog.bin_file_name = path;
            // Show rather than ShowDialog keeps the test running; DoEvents lets the Load handler
            // decode the file.
            dialog.Show();
            Application.DoEvents();

            Assert.Equal(test_image.date, dialog.Controls.Find("txb_build_date", true)[0].Text);
            // Addresses appear as 8 hex digits and sizes in decimal.
            Assert.Equal(new[] { "CPU  48001000  3000", "RES  48002000  100" }, ((TextBox)dialog.Controls.Find("txb_bin_files", true)[0]).Lines);
            var flag = dialog.Controls.Find("txb_user_flag", true)[0];
            // The low byte 0x10 appears as "10".
            Assert.Equal("10", flag.Text);
            flag.Text = "A5";
            ((Button)dialog.Controls.Find("btn_box_ok", true)[0]).PerformClick();
            dialog.Close();

            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            byte[] after = File.ReadAllBytes(path);
            var app = new spv_app();
            Assert.Equal(0, app.try_decode(path));
            Assert.Equal(0x4F414DA5u, app.user_flag);
            // Bytes before 0xC and from 0x10 onward must be unchanged.
            Assert.Equal(before.Take(0xC), after.Take(0xC));
            Assert.Equal(before.Skip(0x10), after.Skip(0x10));
            File.Delete(path);
        }
    }
}
