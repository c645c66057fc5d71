/*
 * xUnit tests that drive main_form and its dialogs against a Python stub board started once per
 * test class by board_fixture. The fixture moves the process into a fresh temp folder, so the
 * default.ucfg the form reads and writes belongs to these tests, and it gathers the stub's output
 * lines for tests that count board commands. A test builds an image with test_image, opens the
 * form, clicks a button and pumps messages until the button's text returns to its idle value, then
 * checks the message log and reads flash or RAM back through the form's own odt_ methods. Modal
 * dialogs block inside the click, so answer arms a timer beforehand that fills and closes the next
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace spv40_odt.Tests
{
    /// <summary>
    /// Runs stubs/spv40_device.py on a port and vid/pid of the tests' own, and a working folder of
    /// their own for default.ucfg.
    /// </summary>
    public class board_fixture : IDisposable
    {
        /// <summary>
        /// Passed to the stub on its command line; open_form selects this port when the form lists
        /// it.
        /// </summary>
        public const string port = "/dev/ttyUSB8";
        public const ushort vid = 0x1234, pid = 0x5678;
        /// <summary>
        /// Resolved once, when the type is first used.
        /// </summary>
        public static readonly string root = find_root();
        readonly Process board;
        /// <summary>
        /// Filled by the process's output-reading thread, so every access locks it.
        /// </summary>
        readonly List<string> lines = new List<string>();

        /// <summary>
        /// Climbs from the test binaries' folder to the first ancestor that contains
        /// stubs/spv40_device.py.
        /// </summary>
        static string find_root()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "spv40_device.py")))
            {
                // TrimEnd lets a path ending in a slash climb a level: GetDirectoryName("a/b/")
                // gives "a/b", while "a/b" gives "a".
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        public board_fixture()
        {
            string work = Path.Combine(Path.GetTempPath(), "spv40_tests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            // The current directory is process-wide; the bare "default.ucfg" paths in open_form
            // and in the config test resolve against it.
            Directory.SetCurrentDirectory(work);
            // vid and pid go out as four uppercase hex digits, e.g. 0x1234 becomes "1234".
            board = start_python(Path.Combine(root, "stubs", "spv40_device.py") + $" --port {port} --vid {vid:X4} --pid {pid:X4}");
            // e.Data is null at end of stream and is stored as an empty line.
            board.OutputDataReceived += (s, e) => { lock (lines) lines.Add(e.Data ?? ""); };
            board.BeginOutputReadLine();
            // The first output line, within 10 s, is taken as the sign that the stub is up.
            wait(() => { lock (lines) return lines.Count > 0; }, 10000);
        }

        public static Process start_python(string args)
        {
            // UseShellExecute must be false for RedirectStandardOutput to work.
            return Process.Start(new ProcessStartInfo("python3", args) { UseShellExecute = false, RedirectStandardOutput = true });
        }

        public int line_count { get { lock (lines) return lines.Count; } }

        /// <summary>
        /// With line_count taken before an action, this returns only the lines written after it.
        /// </summary>
        public string[] lines_since(int from)
        {
            lock (lines) return lines.Skip(from).ToArray();
        }

        /// <summary>Pumps the UI thread until done() holds; fails after ms.</summary>
        public static void wait(Func<bool> done, int ms = 60000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // done() is checked before the deadline, so a condition that already holds returns at
            // once; otherwise DoEvents lets the form's handlers and timers run between checks.
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public void Dispose()
        {
            // Terminates the stub through the system kill command, then waits up to 5 s for it to
            // exit.
            Process.Start("kill", board.Id.ToString()).WaitForExit();
            board.WaitForExit(5000);
        }
    }

    public class main_form_tests : IClassFixture<board_fixture>
    {
        readonly board_fixture board;

        public main_form_tests(board_fixture board)
        {
            this.board = board;
        }

        static T find<T>(Form form, string name) where T : Control
        {
            // Searches all nested controls; a missing name throws IndexOutOfRangeException and a
            // control of another type throws InvalidCastException.
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Shows a main_form as Program.Main creates it, with the board's port selected.</summary>
        static main_form open_form(string app = null, bool keep_config = false)
        {
            // Deleting first makes each form start from its default settings; File.Delete does not
            // throw for a missing file.
            if (!keep_config) File.Delete("default.ucfg");
            // An empty argument array or a single path, as a command line would give it.
            var form = new main_form(app == null ? new string[0] : new[] { app });
            form.Show();
            // Lets the form's load-time handlers run before controls are read.
            Application.DoEvents();
            var ports = find<ComboBox>(form, "cmb_port");
            // If the port is not listed, the current selection is kept.
            ports.SelectedItem = ports.Items.Contains(board_fixture.port) ? board_fixture.port : ports.SelectedItem;
            return form;
        }

        static string[] messages(main_form form)
        {
            // Drops blank lines and keeps only the text after the first "]:" in each, which is
            // what the assertions compare.
            return find<RichTextBox>(form, "rtxb_message").Text.Split('\n').Select(l => l.Trim()).Where(l => l != "")
                .Select(l => l.Substring(l.IndexOf("]:") + 2)).ToArray();
        }

        static void assert_no_failure(main_form form)
        {
            // Any log line containing one of these three words fails the test.
            Assert.DoesNotContain(messages(form), l => l.Contains("失败") || l.Contains("异常") || l.Contains("错误"));
        }

        static void click_and_wait(main_form form, string button)
        {
            var btn = find<Button>(form, button);
            // The button's text changes while work runs; waiting ends once it is back to this
            // value.
            string idle = btn.Text;
            btn.PerformClick();
            board_fixture.wait(() => btn.Text == idle);
        }

        /// <summary>Answers the next dialog of type T as a user would: fills it, then clicks 确定 or the given button.</summary>
        static void answer<T>(Action<T> fill, string button = "btn_box_ok") where T : Form
        {
            // Must be called before the click that opens the dialog, since that click blocks in
            // the dialog's message loop, where this timer still ticks; it stops at the first
            // visible T, so it answers a single dialog.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(d => d.Visible);
                if (dialog == null) return;
                timer.Stop();
                fill(dialog);
                find<Button>(dialog, button).PerformClick();
            };
            timer.Start();
        }

        static byte[] read_flash(main_form form, uint addr, int length)
        {
            // The finally block closes the port even when the assertion fails, so later tests can
            // open it.
            form.my_serial_port.Open();
            try
            {
                Assert.Equal(0, form.odt_read_flash(addr, length, 1024, out byte[] data));
                return data;
            }
            finally
            {
                form.my_serial_port.Close();
            }
        }

        [Fact]
        public void download_single_flash_cpu_only_writes_the_first_file()
        {
            // Fixed seeds give the same bytes each run.
            byte[] cpu = test_image.random(3000, 11), res = test_image.random(2000, 12);
            string app = test_image.save(test_image.build(0, ("CPU", 0x48011000, cpu), ("RES", 0x48012000, res)));
            var form = open_form(app);

            click_and_wait(form, "btn_download");

            assert_no_failure(form);
            Assert.Equal(new[] { "运行应用...", "下载结束!" }, messages(form).Skip(messages(form).Length - 2));
            Assert.Equal(cpu, read_flash(form, 0x48011000, cpu.Length));
            // The second file's area must still read as all 0xFF, showing it was not written.
            Assert.All(read_flash(form, 0x48012000, res.Length), b => Assert.Equal(0xFF, b));
            form.Close();
        }

        /// <summary>
        /// For each 32-byte block from "from" to "to", yields the 16 bytes starting at offset half;
        /// e.g. from 0 to 64 with half 0 gives bytes 0-15 and 32-47.
        /// </summary>
        static IEnumerable<byte> halves(byte[] data, int from, int to, int half)
        {
            for (int j = from; j < to; j += 32)
            {
                foreach (byte b in data.Skip(j + half).Take(16)) yield return b;
            }
        }

        [Fact]
        public void download_dual_flash_whole_app_splits_files_into_two_parts()
        {
            // cpu is 8308 bytes: 8192, then three whole 32-byte blocks, then a 20-byte tail.
            byte[] cpu = test_image.random(8192 + 3 * 32 + 20, 21), res = test_image.random(100, 22), tiny = test_image.random(10, 23);
            string app = test_image.save(test_image.build(0x10, ("CPU", 0x48100000, cpu), ("RES", 0x48200000, res), ("TNY", 0x48300000, tiny)));
            var form = open_form(app);
            find<RadioButton>(form, "rbtn_update_app").Checked = true;
            // The test host keeps running past a thread's unhandled exception; the program would not.
            object thrown = null;
            UnhandledExceptionEventHandler on_throw = (s, e) => thrown = e.ExceptionObject;
            AppDomain.CurrentDomain.UnhandledException += on_throw;

            click_and_wait(form, "btn_download");

            AppDomain.CurrentDomain.UnhandledException -= on_throw;
            Assert.Null(thrown);
            assert_no_failure(form);
            Assert.Contains("Flash PART2 程序下载...", messages(form));
            // 8308 / 32 * 32 = 8288, the end of the last whole block.
            int full = cpu.Length / 32 * 32;
            // Expected first part, 4160 bytes: the first 1024 bytes as 512 first halves then 512
            // second halves, bytes 1024-4095 unchanged, the first halves of the three blocks from
            // 8192 (48 bytes), and the first 16 of the 20 tail bytes.
            var cpu_part1 = halves(cpu, 0, 1024, 0).Concat(halves(cpu, 0, 1024, 16)).Concat(cpu.Skip(1024).Take(3072))
                .Concat(halves(cpu, 8192, full, 0)).Concat(cpu.Skip(full).Take(16)).ToArray();
            // res: first halves of its three whole blocks (48 bytes), then its last 4 bytes
            // unchanged, 52 bytes in all.
            var res_part1 = halves(res, 0, 96, 0).Concat(res.Skip(96)).ToArray();
            // Read addresses are the files' low address bits shifted right by one, e.g. 0x100000
            // >> 1 = 0x80000.
            Assert.Equal(cpu_part1, read_flash(form, 0x100000 >> 1, cpu_part1.Length));
            Assert.Equal(res_part1, read_flash(form, 0x200000 >> 1, res_part1.Length));
            // The 10-byte file, shorter than one block, is expected back unchanged.
            Assert.Equal(tiny, read_flash(form, 0x300000 >> 1, tiny.Length));
            form.Close();
        }

        [Fact]
        public void ram_boot_loads_the_file_runs_it_and_leaves_flash_alone()
        {
            byte[] ram = test_image.random(1500, 31);
            string app = test_image.save(test_image.build(0, ("CPU", 0x48031000, test_image.random(500, 32))));
            var form = open_form(app);
            // Set on the form's config directly, so no settings dialog is involved.
            form.odt_config.use_ram_boot = true;
            form.odt_config.ram_boot_file = test_image.save(ram);
            form.odt_config.ram_boot_load_addr = 0x20010000;
            form.odt_config.ram_boot_entry_addr = 0x20010100;
            form.odt_config.ram_boot_auto_run = true;

            click_and_wait(form, "btn_download");

            assert_no_failure(form);
            Assert.Contains("运行RAM程序...", messages(form));
            form.my_serial_port.Open();
            Assert.Equal(0, form.odt_read_ram(0x20010000, ram.Length, 1024, out byte[] read));
            // A second RAM area is read back and checked as a little-endian uint below.
            Assert.Equal(0, form.odt_read_ram(0x20002000, 4, 1024, out byte[] cmu_clken0));
            form.my_serial_port.Close();
            Assert.Equal(ram, read);
            Assert.Equal(0xFFF7FFFFu, BitConverter.ToUInt32(cmu_clken0, 0));
            // The app's own file area must be left unwritten, all 0xFF.
            Assert.All(read_flash(form, 0x48031000, 500), b => Assert.Equal(0xFF, b));
            form.Close();
        }

        /// <summary>Clicks 读取 and answers its dialog with the area and the file.</summary>
        static void read_to_file(main_form form, string addr, int length, string file)
        {
            // Armed before the click, since the upload dialog blocks it; the length goes in as 8
            // hex digits, e.g. 2500 becomes "000009C4".
            answer<upload_config>(d =>
            {
                find<TextBox>(d, "txb_read_start_addr").Text = addr;
                find<TextBox>(d, "txb_read_length").Text = length.ToString("X8");
                find<TextBox>(d, "txb_save_file").Text = file;
            });
            click_and_wait(form, "btn_upload");
        }

        [Fact]
        public void read_saves_the_flash_area_to_the_file()
        {
            byte[] data = test_image.random(2500, 41);
            string file = Path.GetTempFileName();
            var form = open_form();
            // The port is set and opened by the test here, so the data can be written before the
            // form reads it.
            form.my_serial_port.PortName = board_fixture.port;
            form.my_serial_port.Open();
            Assert.Equal(0, form.odt_write_flash(0x48041000, 1024, data));
            form.my_serial_port.Close();

            read_to_file(form, "48041000", data.Length, file);

            Assert.Contains("已保存到：" + file, messages(form));
            Assert.Equal(data, File.ReadAllBytes(file));
            form.Close();
        }

        [Fact]
        public void read_over_usb_goes_through_the_hid_library()
        {
            // This first form only stores the stub's vid/pid and USB mode, which its Close saves
            // to default.ucfg for the next form.
            var first = open_form();
            first.odt_config.device_vid = board_fixture.vid;
            first.odt_config.device_pid = board_fixture.pid;
            find<RadioButton>(first, "rbtn_usb_update").Checked = true;
            first.Close();
            byte[] data = test_image.random(700, 51);
            string file = Path.GetTempFileName();
            var form = open_form(keep_config: true);
            // The data is written through the HID library before the form reads it back over USB.
            Assert.Equal(0, spv40_hid.spv40_hid_open(board_fixture.vid, board_fixture.pid));
            Assert.Equal(0, form.odt_write_flash(0x48051000, 256, data));
            spv40_hid.spv40_hid_close();

            read_to_file(form, "48051000", data.Length, file);

            Assert.Contains("已保存到：" + file, messages(form));
            Assert.Equal(data, File.ReadAllBytes(file));
            form.Close();
        }

        /// <summary>Writes an odt_config with one member more, of a type config_binder refuses.</summary>
        class extra_member_surrogate : ISerializationSurrogate
        {
            /// <summary>
            /// Writes every public field of odt_config, then an extra List&lt;int&gt; member.
            /// </summary>
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                foreach (var field in typeof(odt_config).GetFields()) info.AddValue(field.Name, field.GetValue(obj));
                info.AddValue("extra", new List<int> { 1 });
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                // Only serialization is used here.
                throw new NotSupportedException();
            }
        }

        [Fact]
        public void settings_are_kept_across_restarts_and_a_foreign_type_is_refused()
        {
            string app = test_image.save(test_image.build(0));
            var first = open_form(app);
            find<RadioButton>(first, "rbtn_update_app").Checked = true;
            find<RadioButton>(first, "rbtn_usb_update").Checked = true;
            first.Close();

            var second = open_form(keep_config: true);
            Assert.Equal(app, find<ComboBox>(second, "cmb_app_files").Text);
            Assert.True(find<RadioButton>(second, "rbtn_update_app").Checked);
            Assert.True(find<RadioButton>(second, "rbtn_usb_update").Checked);
            second.Close();

            // The file written below holds app, USB and whole-app settings; the third form showing
            // defaults instead proves it was refused.
            var selector = new SurrogateSelector();
            selector.AddSurrogate(typeof(odt_config), new StreamingContext(StreamingContextStates.All), new extra_member_surrogate());
            var config = new odt_config { update_cpu_only = false, is_serial_update = false };
            config.file_name_history[0] = app;
            using (var fs = new FileStream("default.ucfg", FileMode.Create))
            {
                new BinaryFormatter { SurrogateSelector = selector }.Serialize(fs, config);
            }
            var third = open_form(keep_config: true);
            Assert.Equal("", find<ComboBox>(third, "cmb_app_files").Text);
            Assert.True(find<RadioButton>(third, "rbtn_update_cpu").Checked);
            Assert.True(find<RadioButton>(third, "rbtn_uart_update").Checked);
            third.Close();
        }

        [Fact]
        public void download_settings_dialog_sets_the_slice_of_the_next_download()
        {
            byte[] cpu = test_image.random(1024, 71);
            string app = test_image.save(test_image.build(0, ("CPU", 0x48071000, cpu)));
            var form = open_form(app);
            // The first entry under the 配置 menu opens download_config.
            var settings = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "配置").DropDownItems[0];
            var tips = new System.Windows.Forms.Timer { Interval = 50 };
            // Closes any open form captioned "tips", such as one raised by invalid input.
            tips.Tick += (s, e) => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "tips")?.Close();
            tips.Start();
            // Fills in a slice of 256 and a non-numeric baud, clicks OK, then cancels; the
            // assertions show that neither value reached the config, which keeps 1024 and 3000000.
            answer<download_config>(d =>
            {
                find<ComboBox>(d, "cmb_data_slice").Text = "256";
                find<ComboBox>(d, "cmb_spl_baud").Text = "abc";
                find<Button>(d, "btn_box_ok").PerformClick();
            }, "btn_box_cancel");
            settings.PerformClick();
            tips.Stop();
            Assert.Equal(1024, form.odt_config.data_slice);
            Assert.Equal(3000000, form.odt_config.spl_baud_rate);

            // This time only the slice is changed and OK accepts it.
            answer<download_config>(d => find<ComboBox>(d, "cmb_data_slice").Text = "256");
            settings.PerformClick();
            Assert.Equal(256, form.odt_config.data_slice);
            int from = board.line_count;

            click_and_wait(form, "btn_download");

            assert_no_failure(form);
            // A 1024-byte file sent in 256-byte slices gives 4 successful 0121 commands in the
            // stub's log.
            Assert.Equal(4, board.lines_since(from).Count(l => l.StartsWith("cmd 0121") && l.Contains("len=256 status=0")));
            Assert.Equal(cpu, read_flash(form, 0x48071000, cpu.Length));
            form.Close();
        }

        [Fact]
        public void download_error_paths_and_clearing_messages()
        {
            var form = open_form();
            var files = find<ComboBox>(form, "cmb_app_files");
            // Three failing downloads: a missing file, 100 zero bytes that are not a recognized
            // image, then a valid image with no port selected.
            files.Text = "/nonexistent/app.bin";
            find<Button>(form, "btn_download").PerformClick();
            files.Text = test_image.save(new byte[100]);
            find<Button>(form, "btn_download").PerformClick();
            files.Text = test_image.save(test_image.build(0, ("CPU", 0x48001000, new byte[16])));
            find<ComboBox>(form, "cmb_port").SelectedIndex = -1;
            find<Button>(form, "btn_download").PerformClick();
            Assert.Equal(new[] { "未能找到app文件！", "无法识别的APP文件！" }, messages(form).Take(2));
            Assert.StartsWith("通讯端口异常：", messages(form)[2]);

            // The log's first context-menu item clears it.
            find<RichTextBox>(form, "rtxb_message").ContextMenuStrip.Items[0].PerformClick();
            Assert.Empty(messages(form));
            form.Close();
        }

        [Fact]
        public void download_with_no_board_answering_fails_to_connect()
        {
            const string silent = "/dev/ttyUSB7";
            // The Python child opens a pseudo-terminal, links its device to the silent path,
            // prints 1, then sleeps; no one answers on it.
            var pty = board_fixture.start_python("-c \"import os,sys,time; m,s=os.openpty(); os.path.lexists(sys.argv[1]) and os.remove(sys.argv[1]); os.symlink(os.ttyname(s),sys.argv[1]); print(1,flush=True); time.sleep(60)\" " + silent);
            // Waits for that line, so the link exists before the form lists ports.
            pty.StandardOutput.ReadLine();
            var form = open_form(test_image.save(test_image.build(0, ("CPU", 0x48081000, new byte[16]))));
            find<ComboBox>(form, "cmb_port").SelectedItem = silent;

            click_and_wait(form, "btn_download");

            // Stops the child and removes the link.
            pty.Kill();
            File.Delete(silent);
            Assert.Contains("连接失败！", messages(form));
            form.Close();
        }
    }
}
