/*
 * Runs a Windows Forms tool that writes application images to a device over a serial port or USB
 * HID, and reads flash back to a file. On load the form restores settings from default.ucfg
 * through a BinaryFormatter that config_binder restricts, and fills the file history list; on
 * close it writes them back. Download and upload each attach their handlers to the one shared
 * BackgroundWorker, do all device traffic on the worker thread through the odt_* helpers wrapping
 * my_odt, and detach the handlers again in the completion handler. Flash writes are pipelined:
 * thread_prepare_msg builds every request, thread_send_process keeps up to four unanswered, and
 * odt_write_flash_fast reads and checks the replies, with the queues, msg_online_count and
 * flag_recv_error shared among the three. Progress and messages from worker threads reach the UI
 * through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.IO.Ports;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;


namespace spv40_odt
{
    public partial class main_form : Form
    {
        /// <summary>
        /// Carries the image bytes and slice size to thread_prepare_msg, because Thread.Start
        /// passes its thread exactly one object argument.
        /// </summary>
        private class thread_arg
        {
            public byte[] data;
            /// <summary>
            /// Most payload bytes per write request; the last request of an image holds whatever is
            /// left over.
            /// </summary>
            public int slice;          
        }

        /// <summary>
        /// Limits what BinaryFormatter may build while reading the config file: a type passes when
        /// its innermost element type, after all array ranks are removed, is in odt_config's
        /// assembly or is primitive, an enum, string, object or decimal. Any other type, and any
        /// name Type.GetType cannot resolve, raises SerializationException, which
        /// load_download_config_file catches.
        /// </summary>
        private sealed class config_binder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false an unknown name gives null; element is then null too and
                // the check below falls through to the throw.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                Type element = type;
                // Removes array ranks one at a time, so int[][] is judged as int and allowed,
                // while the array type itself is what gets returned.
                while (element != null && element.IsArray)
                {
                    element = element.GetElementType();
                }
                if (element != null &&
                    (element.Assembly == typeof(odt_config).Assembly || element.IsPrimitive || element.IsEnum ||
                     element == typeof(string) || element == typeof(object) || element == typeof(decimal)))
                {
                    return type;
                }
                throw new SerializationException("type not allowed in config file: " + typeName);
            }
        }


        /// <summary>
        /// Protocol object; created in main_form_Load and given the port and transport again by
        /// odt_init before each download or upload, so a changed radio choice takes effect.
        /// </summary>
        private odt_api my_odt;
        /// <summary>
        /// Replaced wholesale when default.ucfg loads; stays at its defaults when loading fails.
        /// Its fields drive baud rates, addresses, slice size, USB ids and the RAM boot settings.
        /// </summary>
        public odt_config odt_config = new odt_config();
        /// <summary>
        /// One port object shared by the UI thread, which sets name, baud rate and buffer sizes,
        /// the worker thread, and the send thread in odt_write_flash_fast.
        /// </summary>
        public SerialPort my_serial_port = new SerialPort();
        /// <summary>
        /// Serves both download and upload. Handlers are attached just before RunWorkerAsync and
        /// removed in the completed handlers, so only one operation's handlers are hooked at a
        /// time, and the IsBusy checks stop a second start.
        /// </summary>
        private BackgroundWorker my_bgw = new BackgroundWorker();
        /// <summary>
        /// Written to only after start is called, which main_form_Load does just when msg_log.txt
        /// already exists next to the program.
        /// </summary>
        public logs my_log = new logs();
        /// <summary>
        /// Command-line arguments kept for main_form_Load; only the first is used, as an app file
        /// path.
        /// </summary>
        private string[] starup_args;



        /// <summary>
        /// Every request for the image being written, complete once thread_prepare_msg returns; its
        /// Count is how many replies odt_write_flash_fast waits for, and thread_send_process walks
        /// it by index.
        /// </summary>
        List<message> msg_send_queue = new List<message>();        
        /// <summary>
        /// Replies accepted so far for the current image; its Count drives progress and ends the
        /// receive loop when it equals the send queue's.
        /// </summary>
        List<message> msg_recv_queue = new List<message>();
       
        /// <summary>
        /// Guards msg_online_count between the send thread, which raises it, and the receive loop,
        /// which lowers it.
        /// </summary>
        Object msg_online_count_lock = new object();
        /// <summary>
        /// Requests written but not yet answered; thread_send_process stops writing while it is 4
        /// or more.
        /// </summary>
        int msg_online_count = 0;
        /// <summary>
        /// Set by the receive loop on timeout or a bad reply; thread_send_process checks it on each
        /// pass and stops sending once it is true.
        /// </summary>
        bool flag_recv_error = false;


        /// <summary>
        /// True when a file named factory.mode sits next to the program; it turns on chip info,
        /// handshake and speed messages and the part1.bin and part2.bin dumps.
        /// </summary>
        public bool flag_factory_mode = false;

        /// <summary>
        /// Only stores the arguments; files, ports and USB are handled later in main_form_Load.
        /// </summary>
        public main_form(string[] args)
        {
            starup_args = args;


            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the port list from the ports present now and selects the first, so
        /// cmb_port.Text holds a port name whenever one exists; with none the box is left empty.
        /// </summary>
        private void refresh_serial_ports()
        {
            cmb_port.Items.Clear();
            string[] ports = SerialPort.GetPortNames();
            foreach(string s in ports)
            {
                cmb_port.Items.Add(s);
            }
            if(cmb_port.Items.Count>0)
            {
                cmb_port.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Appends at the end of the text: a zero-length selection at the end takes the colour,
        /// then replacing it with the timestamped text inserts it in that colour. It touches the
        /// control directly, so it must run on the UI thread, and it adds no line break, so callers
        /// end msg with one.
        /// </summary>
        private void _print_message(string msg, Color color)
        {
            rtxb_message.Focus();
            rtxb_message.Select(rtxb_message.TextLength, 0);         
            rtxb_message.SelectionColor = color;
            rtxb_message.SelectedText = "[" + DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + "]:" + msg;           
            rtxb_message.ScrollToCaret();
        }

        /// <summary>
        /// Callable from any thread; Invoke blocks the caller until the UI thread has appended the
        /// text, so worker messages appear in the order sent. A false condition drops the message,
        /// which is how callers show detail lines only when flag_factory_mode is set.
        /// </summary>
        public void print_message(string msg, Color color, bool condition)
        {
            if(condition == true)
            {
                if (rtxb_message.InvokeRequired)
                {
                    //UI线程会调用invokerequired进行判断，如果返回错误。才能启动一个线程执行
                    rtxb_message.Invoke(new Action(() =>
                    {
                        _print_message(msg, color);
                    }));
                }
                else
                {
                    _print_message(msg, color);
                }
            }        
        }

        /// <summary>
        /// Replaces odt_config with the deserialized object. A missing file, bad data, a type
        /// refused by config_binder or an object that is not odt_config all end in the catch, which
        /// only writes to the console and keeps the current settings. A relative path resolves
        /// against the working directory.
        /// </summary>
        private void load_download_config_file(string path)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new config_binder();
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    this.odt_config = (odt_config)formatter.Deserialize(fs);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("load download config file failed:" + e.Message + "\r\n");
                return;
            }
        }

        /// <summary>
        /// FileMode.Create makes a new file or truncates the old one, so a failed write can leave
        /// it empty or partial; errors show a message box and go to the console.
        /// </summary>
        private void save_download_config_file(string path)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Create)) //FileMode为操作方式，Create为新建
                {
                    formatter.Serialize(fs, this.odt_config);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("加载配置文件出错！程序以默认配置运行。", "tips");
                Console.WriteLine("save download config file failed:" + e.Message + "\r\n");
                return;
            }
        }

       
        /// <summary>
        /// Order matters: settings load before the radio buttons and file list read from them, the
        /// file list is complete before the first entry is selected, and my_odt is created and
        /// initialised last with the transport chosen from settings.
        /// </summary>
        private void main_form_Load(object sender, EventArgs e)
        {
            //init log
            string path = Application.StartupPath + "\\msg_log.txt";
            // Logging starts only if the log file already exists; it is not created here.
            if (File.Exists(path))
            {
                my_log.start(path);
            }
            //factory mode
            if (File.Exists(Application.StartupPath + "\\factory.mode"))
            {
                flag_factory_mode = true;
            }


            //load device config
            load_download_config_file("default.ucfg");
            rbtn_update_cpu.Checked = this.odt_config.update_cpu_only;
            rbtn_update_app.Checked = !this.odt_config.update_cpu_only;


            //load files
            foreach (string s in this.odt_config.file_name_history)
            {
                // Empty slots come from main_form_FormClosing, which pads unused history slots
                // with String.Empty.
                if (s == string.Empty) continue;

                // History entries whose files no longer exist are dropped here and so are not
                // saved again at close.
                if (File.Exists(s))
                {
                    cmb_app_files.Items.Add(s);
                }
            }

            //add file
            if (starup_args.Count() > 0)
            {
                string a = starup_args[0];
                if (File.Exists(a))
                {
                    // The file given on the command line goes to the top of the list, once, and is
                    // selected below.
                    cmb_app_files.Items.Remove(a);
                    cmb_app_files.Items.Insert(0, a);
                }
            }
            // Removes only index 10, so the list stays at ten when the history gave at most ten
            // entries and the command-line file added one more.
            if (cmb_app_files.Items.Count > 10)
            {
                cmb_app_files.Items.RemoveAt(10);
            }
            // The selected entry becomes cmb_app_files.Text, which is the path download and app
            // info use.
            if (cmb_app_files.Items.Count > 0)
            {
                cmb_app_files.SelectedIndex = 0;
            }

            // Restores the transport choice; the USB radio button is disabled in
            // InitializeComponent, so the user cannot change to it.
            rbtn_uart_update.Checked = this.odt_config.is_serial_update;
            rbtn_usb_update.Checked = !this.odt_config.is_serial_update;


            refresh_serial_ports();


            //init usb
            my_odt = new odt_api();
            // A nonzero result is only logged; USB calls later still go through spv40_hid and
            // report their own failures.
            int ret = spv40_hid.spv40_hid_init();
            if (ret != 0)
            {
                my_log.write("USB 初始化失败！\r\n");
            }
            // Set up here so my_odt has a port and transport before any operation; downloads and
            // uploads call odt_init again with the choice current at that time.
            my_odt.odt_init(my_serial_port, rbtn_uart_update.Checked, my_log);
           
        }

        /// <summary>
        /// Stops the log, copies the update-scope choice, file list and transport back into
        /// odt_config, saves it to default.ucfg and releases the HID library.
        /// </summary>
        private void main_form_FormClosing(object sender, FormClosingEventArgs e)
        {
            my_log.stop();

            this.odt_config.update_cpu_only = rbtn_update_cpu.Checked;
            // Copies the combo entries into file_name_history from slot 0. CopyTo throws unless
            // the array has a slot for every entry (at most 10). Slots beyond the entry count are
            // emptied, so entries no longer in the list do not come back.
            cmb_app_files.Items.CopyTo(this.odt_config.file_name_history, 0);
            for (int i = cmb_app_files.Items.Count; i < this.odt_config.file_name_history.Length; i++)
            {
                this.odt_config.file_name_history[i] = String.Empty;
            }

            
            // Saved so the next start comes up with the same transport.
            this.odt_config.is_serial_update = rbtn_uart_update.Checked;
            
            save_download_config_file("default.ucfg");            

            spv40_hid.spv40_hid_deinit();
        }
        
        /// <summary>
        /// A new path goes to the top; one already listed stays where it is. Setting Text
        /// afterwards makes the chosen path the one used even in that case.
        /// </summary>
        private void btn_load_app_Click(object sender, EventArgs e)
        {
            var file_dialog = new OpenFileDialog();
            file_dialog.Filter = "(app bin file)|*.bin";
            file_dialog.Title = "载入APP数据";
            if (file_dialog.ShowDialog() != DialogResult.OK) return;

            if (!cmb_app_files.Items.Contains(file_dialog.FileName))
            {
                cmb_app_files.Items.Insert(0, file_dialog.FileName);
            }
            // After a single insertion the list can be at most one over ten, so removing index 10
            // restores the cap.
            if (cmb_app_files.Items.Count > 10)
            {
                cmb_app_files.Items.RemoveAt(10);
            }
            cmb_app_files.Text = file_dialog.FileName;
        }

        /// <summary>
        /// Rescans ports on every click so adapters plugged in after start show up.
        /// </summary>
        private void cmb_port_Click(object sender, EventArgs e)
        {
            refresh_serial_ports();
        }

        /// <summary>
        /// Shows the download settings dialog modally, owned by this form.
        /// </summary>
        private void 下载参数配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var comfigurer = new download_config();

            comfigurer.ShowDialog(this);
        }

        private void 清除消息ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            rtxb_message.Clear();
        }

        /// <summary>
        /// Checks that nothing is running, that the file exists and that spv_app can decode it
        /// (nonzero means failure), then configures the serial port on the UI thread. The serial
        /// port is configured even when USB is chosen. The decoded spv_app is handed to the worker
        /// as its argument.
        /// </summary>
        private void btn_download_Click(object sender, EventArgs e)
        {
            if (my_bgw.IsBusy)
            {
                MessageBox.Show("当前正忙！", "tips");
                return;
            }

            if (File.Exists(cmb_app_files.Text) == false)
            {
                print_message("未能找到app文件！\r\n", Color.DarkRed, true);
                return;
            }


            var app = new spv_app();
            if (app.try_decode(cmb_app_files.Text) != 0)
            {
                print_message("无法识别的APP文件！\r\n", Color.DarkRed, true);
                return;
            }
            
            // SerialPort throws here on an invalid or empty port name or baud rate, and when name
            // or buffer sizes are changed while the port is open; any of these ends the click with
            // a message and no worker started.
            try
            {
                my_serial_port.PortName = cmb_port.Text;
                my_serial_port.BaudRate = odt_config.serial_baud_rate;
                // Buffer sizes are set before the port opens in the worker, since SerialPort
                // refuses to change them on an open port.
                my_serial_port.WriteBufferSize = 32 * 1024;
                my_serial_port.ReadBufferSize = 32 * 1024;
            }
            catch (Exception ex)
            {
                print_message("通讯端口异常：" + ex.Message + "\r\n", Color.DarkRed, true);
                return;
            }

            // Attached per run and removed in my_bgw_download_RunWorkerCompleted; without that
            // removal a second download would run DoWork twice.
            my_bgw.DoWork += my_bgw_download_DoWork;
            my_bgw.RunWorkerCompleted += my_bgw_download_RunWorkerCompleted;
            //参数
            my_bgw.RunWorkerAsync(app);
            // Put back to its idle text in the completed handler.
            btn_download.Text = "下载中";
        }

        /// <summary>
        /// Runs on a worker thread and ends on the first failure with a message and a plain return,
        /// leaving cleanup to the completed handler. Sequence: open transport, handshake, change
        /// one device word, then either the RAM boot path or the SPL plus flash path chosen by the
        /// app's flag bit.
        /// </summary>
        private void my_bgw_download_DoWork(object sender, DoWorkEventArgs e)
        {
            var app = e.Argument as spv_app;

            var stopwatch = new Stopwatch();

            print_message("连接设备...\r\n", Color.Blue, true);          


            // Reads the radio button from the worker thread; the same choice decides how the
            // completed handler closes the transport.
            if (rbtn_uart_update.Checked)
            {
                try
                {
                    my_serial_port.Open();
                    // RTS is driven low, then 20 ms pass before the handshake bytes are sent.
                    my_serial_port.RtsEnable = false;
                    System.Threading.Thread.Sleep(20);
                }
                catch (Exception ex)
                {
                    print_message("通讯端口异常：" + ex.Message + "\r\n", Color.DarkRed, true);
                    return;
                }
            }
            else
            {
                try
                {
                    // counter runs 0 to 10, so up to 11 open attempts 500 ms apart, about five
                    // seconds, before the device counts as not found.
                    int counter = 0;
                    bool flag_opened_device = false;
                    do
                    {
                        int ret = spv40_hid.spv40_hid_open(odt_config.device_vid, odt_config.device_pid);
                        if (ret == 0)
                        {
                            flag_opened_device = true;
                            break;
                        }
                        System.Threading.Thread.Sleep(500);
                        counter++;
                    } while (counter <= 10);

                    if (flag_opened_device == false)
                    {
                        print_message("未能找到设备！\r\n", Color.DarkRed, true);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    print_message("打开USB设备失败：" + ex.Message + "\r\n", Color.DarkRed, true);
                    return;
                }
            }

            // Done after the transport is open so my_odt works over the port or device opened just
            // above.
            my_odt.odt_init(my_serial_port, rbtn_uart_update.Checked, my_log);

            byte[] except_chip_info;
            // except_chip_info must hold at least 44 bytes for the 11 word conversions below;
            // odt_connect returns 0 only when the handshake reply was accepted.
            if (odt_connect(out except_chip_info) != 0)
            {
                print_message("连接失败！\r\n", Color.DarkRed, true);
                return;
            }
            // Words are read with BitConverter in host byte order: word 0 capture, word 1 version,
            // words 2 to 9 efuse, word 10 chip id.
            uint[] chip_info = new uint[11];
            for (int i = 0; i < 11; i++)
            {
                chip_info[i] = BitConverter.ToUInt32(except_chip_info, i * 4);
            }
            var sb = new StringBuilder();
            sb.AppendLine("chip info:");
            sb.AppendLine(string.Format("capture={0}", chip_info[0]));
            sb.AppendLine(string.Format("version=0x{0:X8}", chip_info[1]));
            // i - 2 renumbers words 2 to 9 as efuse[0] to efuse[7].
            for (int i = 2; i < 10; i++)
            {
                sb.AppendLine(string.Format("efuse[{0}]=0x{1:X8}", i - 2, chip_info[i]));
            }
            sb.AppendLine(string.Format("chip id=0x{0:X8}", chip_info[10]));
            // Chip info is printed only in factory mode.
            print_message(sb.ToString(), Color.Blue, flag_factory_mode);
            //osc_en
            int cmu_clken0;
            // Read-modify-write of the 32-bit word at 0x20002000: read 4 bytes, clear bit 19,
            // write 4 bytes back, leaving every other bit as read.
            if (odt_read_ram(0x20002000, 4, odt_config.data_slice, out byte[] cmu_clken0_bytes) != 0)
            {
                print_message("读取 CMU_CLKEN0 失败！\r\n", Color.DarkRed, true);
                return;
            }
            // Bytes are joined low byte first; byte 3 shifted by 24 may land in the sign bit,
            // which the masking and GetBytes below carry through unchanged.
            cmu_clken0 = cmu_clken0_bytes[0] | (cmu_clken0_bytes[1] << 8) | (cmu_clken0_bytes[2] << 16) | (cmu_clken0_bytes[3] << 24);
            // Example: 0x000A0000 has bits 17 and 19 set; clearing bit 19 leaves 0x00020000.
            cmu_clken0 &= ~(1 << 19);
            // GetBytes gives the four bytes in host order, which is low byte first on the usual
            // little-endian hosts, matching how they were joined above.
            cmu_clken0_bytes = BitConverter.GetBytes(cmu_clken0);
            if (odt_write_ram(0x20002000, odt_config.data_slice, cmu_clken0_bytes) != 0)
            {
                print_message("写入 CMU_CLKEN0 失败！\r\n", Color.DarkRed, true);
                return;
            }

            // RAM boot writes the file to ram_boot_load_addr, reads it back and compares,
            // optionally jumps to ram_boot_entry_addr, and then returns in every case, so flash is
            // never written in this mode.
            if (odt_config.use_ram_boot)
            {
                byte[] img = new byte[0];
                try
                {
                    using (StreamReader sr = new StreamReader(odt_config.ram_boot_file))
                    {
                        // The array is sized from the stream length and filled through the
                        // underlying stream, so the file's bytes are used as is, not decoded as
                        // text.
                        img = new byte[sr.BaseStream.Length];
                        sr.BaseStream.Read(img, 0, img.Length);
                    }
                }
                catch (Exception ex)
                {
                    print_message("读取RAM程序数据出错！\r\n", Color.DarkRed, true);
                    Console.WriteLine(ex.Message);
                    return;
                }

                //download  img to ram
                print_message("发送RAM程序数据...\r\n", Color.Blue, true);
                stopwatch.Restart();
                if (odt_write_ram(odt_config.ram_boot_load_addr, odt_config.data_slice, img) != 0)
                {
                    print_message("发送RAM程序数据失败！\r\n", Color.DarkRed, true);
                    return;
                }
                stopwatch.Stop();
                // Bytes per second, cast to int: 8192 bytes in 0.5 s prints 16384B/S.
                print_message($"RAM程序数据写入速度：{(int)(img.Length / stopwatch.Elapsed.TotalSeconds)}B/S\r\n", Color.Blue, flag_factory_mode);
                //compare
                print_message("校验RAM程序数据...\r\n", Color.Blue, true);
                stopwatch.Restart();
                // Reads back exactly img.Length bytes; odt_read_ram fails if the count differs, so
                // the compare below cannot run past read.
                if (odt_read_ram(odt_config.ram_boot_load_addr, img.Length, odt_config.data_slice, out byte[] read) != 0)
                {
                    print_message("校验RAM程序数据失败：读取数据错误！\r\n", Color.DarkRed, true);
                    return;
                }
                stopwatch.Stop();
                print_message($"RAM程序数据读取速度：{(int)(img.Length / stopwatch.Elapsed.TotalSeconds)}B/S\r\n", Color.Blue, flag_factory_mode);

                // Stops at the first differing byte; the image is not jumped to unless every byte
                // matches.
                for (int i = 0; i < img.Length; i++)
                {
                    if (img[i] != read[i])
                    {
                        print_message("校验RAM程序数据失败：数据异常！\r\n", Color.DarkRed, true);
                        return;
                    }
                }

                //执行RAM代码
                if (odt_config.ram_boot_auto_run)
                {
                    print_message("运行RAM程序...\r\n", Color.Blue, true);
                    if (odt_ram_jump(odt_config.ram_boot_entry_addr) != 0)
                    {
                        print_message("运行RAM程序失败！\r\n", Color.DarkRed, true);
                        return;
                    }
                }                  
                return;
            }//use_ram_boot


            //双FLASH
            if ((app.user_flag & (1 << 4)) != 0)
            {
                print_message("下载双flash应用程序...\r\n", Color.Blue, true);

                //下载uart spl
                byte[] uart_spl = Properties.Resources.spv40_uart_spl_fast;
                print_message("发送SPL...\r\n", Color.Blue, flag_factory_mode);
                if (odt_write_ram(0x00000000, odt_config.data_slice, uart_spl) != 0)
                {
                    print_message("发送SPL！\r\n", Color.DarkRed, true);
                    return;
                }
                print_message("校验SPL...\r\n", Color.Blue, flag_factory_mode);
                if (odt_read_ram(0x00000000, uart_spl.Length, odt_config.data_slice, out byte[] spl) != 0)
                {
                    print_message("校验SPL失败：读取SPL数据错误！\r\n", Color.DarkRed, true);
                    return;
                }

                for (int i = 0; i < uart_spl.Length; i++)
                {
                    if (uart_spl[i] != spl[i])
                    {
                        print_message("校验SPL失败：SPL数据异常！\r\n", Color.DarkRed, true);
                        return;
                    }
                }
                //执行
                print_message("运行SPL...\r\n", Color.Blue, flag_factory_mode);
                if (odt_ram_jump(0x00000000) != 0)
                {
                    print_message("运行SPL失败！\r\n", Color.DarkRed, true);
                    return;
                }


                // 10 ms pause after the jump before the port is closed and reopened at the new
                // rate.
                System.Threading.Thread.Sleep(10);//set spv40 after x ms


               
                //change baudrate
                my_serial_port.Close();
                my_serial_port.BaudRate = odt_config.spl_baud_rate;
                try
                {
                    my_serial_port.Open();
                    my_serial_port.Write(new byte[] { 0x80 }, 0, 1);
                    while (my_serial_port.BytesToWrite > 0) ;
                }
                catch (Exception ex)
                {
                    print_message(ex.Message, Color.DarkRed, true);
                }
             
                System.Threading.Thread.Sleep(10);//set spv40 after x ms





                // Pins 24 to 29 with value 1 each; the pair of arrays is matched by index and
                // handed to odt_switch_flash. Part 2 later uses pins 32 to 37.
                if (odt_switch_flash(new byte[] { 24, 25, 26, 27, 28, 29 }, new byte[] { 1, 1, 1, 1, 1, 1 }) != 0)
                {
                    print_message("切换 FLASH PART1 失败！\r\n", Color.DarkRed, true);
                    return;
                }


                print_message("Flash PART1 程序下载...\r\n", Color.Blue, true);
                // Each image is viewed as 32-byte rows: part 1 gets the first 16 bytes of each
                // row, part 2 the second 16. Of a short tail, part 1 takes up to 16 bytes and part
                // 2 the rest.
                for (int i = 0; i < app.num_of_bin_files; i++)
                {
                    if (app.bin_files[i].size != 0)
                    {
                        print_message(string.Format("下载 {0} 数据...\r\n", app.bin_files[i].name), Color.Blue, true);
                        //Part1 与 Part2 的下载地址不同，需要特殊处理

                        int remain = app.bin_files[i].data.Length % 32;
                        // Example: 100 bytes gives remain 4 and 96 row bytes, so part 1 gets 48 +
                        // 4 = 52 and part 2 48 + 0; with 120 bytes part 1 gets 48 + 16 = 64 and
                        // part 2 48 + 8 = 56, always summing to the image length.
                        int valid_length = ((app.bin_files[i].data.Length / 32) * 32) / 2 + (remain > 16 ? 16 : remain);
                        byte[] part1_data = new byte[valid_length];
                        int c = 0;
                        // For the first image the layout differs below 8192: bytes 0 to 1023 all
                        // go to part 1, first the first halves of their rows and then the second
                        // halves; bytes 1024 to 4095 are copied unchanged; bytes 4096 to 8191 go
                        // to part 2. The counts match valid_length only when this image is at
                        // least 8192 bytes long.
                        if (i == 0)
                        {
                            // Takes bytes 0 to 15, 32 to 47 and so on, 512 bytes in all.
                            for (int j = 0; j < 1024;)
                            {
                                for (int k = 0; k < 16; k++)
                                {
                                    part1_data[c++] = app.bin_files[i].data[j++];
                                }
                                j += 16;
                            }
                            // Skips 16 first, so it takes bytes 16 to 31, 48 to 63 and so on, the
                            // other 512 bytes.
                            for (int j = 0; j < 1024;)
                            {
                                j += 16;
                                for (int k = 0; k < 16; k++)
                                {
                                    part1_data[c++] = app.bin_files[i].data[j++];
                                }
                            }
                            for (int j = 1024; j < 4096; j++)
                            {
                                part1_data[c++] = app.bin_files[i].data[j];
                            }
                            // From 8192 on the normal split resumes, first halves only.
                            for (int j = 8192; j < (app.bin_files[i].data.Length / 32) * 32;)
                            {
                                for (int k = 0; k < 16; k++)
                                {
                                    part1_data[c++] = app.bin_files[i].data[j++];
                                }
                                j += 16;
                            }
                            // Part 1's share of the tail: its first up to 16 bytes.
                            for (int j = (app.bin_files[i].data.Length / 32) * 32; j < (app.bin_files[i].data.Length / 32) * 32 + (remain > 16 ? 16 : remain);)
                            {
                                part1_data[c++] = app.bin_files[i].data[j++];
                            }
                        }
                        else
                        {
                            // Other images use the plain split over their whole length.
                            for (int j = 0; j < (app.bin_files[i].data.Length / 32) * 32;)
                            {
                                for (int k = 0; k < 16; k++)
                                {
                                    part1_data[c++] = app.bin_files[i].data[j++];
                                }
                                j += 16;
                            }
                            for (int j = (app.bin_files[i].data.Length / 32) * 32; j < (app.bin_files[i].data.Length / 32) * 32 + (remain > 16 ? 16 : remain);)
                            {
                                part1_data[c++] = app.bin_files[i].data[j++];
                            }
                        }

                        // Factory mode dumps the split data to part1.bin in the working directory,
                        // rewritten for each image, so after the loop it holds the last image
                        // written; a save failure is only reported.
                        if (flag_factory_mode)
                        {
                            try
                            {
                                using (StreamWriter sw = new StreamWriter("part1.bin", false))
                                {
                                    sw.BaseStream.Write(part1_data, 0, part1_data.Length);
                                }
                            }
                            catch(Exception ex)
                            {
                                print_message(string.Format("save part1.bin failed:{0}！\r\n", ex.Message), Color.Red, true);
                            }                            
                        }

                        //download，需要自行保证size是odt_config.data_slice的整数倍，不足需要自行补足
                        stopwatch.Restart();
                        // The address keeps the low 24 bits and halves them: 0x01002000 becomes
                        // 0x2000 >> 1 = 0x1000. Part 2 is written at the same address after the
                        // flash switch.
                        if (odt_write_flash_fast((app.bin_files[i].addr & 0x00FFFFFF) >> 1, odt_config.data_slice, part1_data) != 0)
                        {
                            print_message(string.Format("下载 {0} 数据失败！\r\n", app.bin_files[i].name), Color.DarkRed, true);
                            return;
                        }
                        stopwatch.Stop();
                        // Speed uses the part's byte count, half the image or a little more.
                        print_message($"{app.bin_files[i].name} 数据下载速度：{(int)(part1_data.Length / stopwatch.Elapsed.TotalSeconds)}B/S\r\n", Color.Blue, flag_factory_mode);


                        // With update-CPU-only chosen, the loop stops after the first image with a
                        // nonzero size, in each part.
                        if (rbtn_update_cpu.Checked == true) break; //only update cpu image

                    }
                }//for


                // Switches to part 2 before its data goes out; failing here returns with part 1
                // already written.
                if (odt_switch_flash(new byte[] { 32, 33, 34, 35, 36, 37 }, new byte[] { 1, 1, 1, 1, 1, 1 }) != 0)
                {
                    print_message("切换 FLASH PART2 失败！\r\n", Color.DarkRed, true);
                    return;
                }


                print_message("Flash PART2 程序下载...\r\n", Color.Blue, true);
                for (int i = 0; i < app.num_of_bin_files; i++)
                {
                    if (app.bin_files[i].size != 0)
                    {
                        print_message(string.Format("下载 {0} 数据...\r\n", app.bin_files[i].name), Color.Blue, true);

                        //Part1 与 Part2 的下载地址不同，需要特殊处理

                        int remain = app.bin_files[i].data.Length % 32;
                        // Part 2's tail share is what exceeds 16 bytes, so 0 unless remain is over
                        // 16.
                        int valid_length = ((app.bin_files[i].data.Length / 32) * 32) / 2 + (remain > 16 ? remain - 16 : 0);
                        byte[] part2_data = new byte[valid_length];
                        int c = 0;
                        if (i == 0)
                        {
                            // Bytes 4096 to 8191 of the first image go to part 2 unchanged; part 2
                            // has no share of bytes 0 to 4095.
                            for (int j = 4096; j < 8192; j++)
                            {
                                part2_data[c++] = app.bin_files[i].data[j];
                            }
                            // Skips 16 first, so each row's second half is taken.
                            for (int j = 8192; j < (app.bin_files[i].data.Length / 32) * 32;)
                            {
                                j += 16;
                                for (int k = 0; k < 16; k++)
                                {
                                    part2_data[c++] = app.bin_files[i].data[j++];
                                }
                            }

                            // Tail bytes past the first 16 of the last partial row.
                            for (int j = (app.bin_files[i].data.Length / 32) * 32 + 16; j < (app.bin_files[i].data.Length / 32) * 32 + 16 + (remain > 16 ? remain - 16 : 0);)
                            {
                                part2_data[c++] = app.bin_files[i].data[j++];
                            }
                        }
                        else
                        {
                            // Other images give every row's second half to part 2.
                            for (int j = 0; j < (app.bin_files[i].data.Length / 32) * 32;)
                            {
                                j += 16;
                                for (int k = 0; k < 16; k++)
                                {
                                    part2_data[c++] = app.bin_files[i].data[j++];
                                }
                            }
                            for (int j = (app.bin_files[i].data.Length / 32) * 32 + 16; j < (app.bin_files[i].data.Length / 32) * 32 + 16 + (remain > 16 ? remain - 16 : 0);)
                            {
                                part2_data[c++] = app.bin_files[i].data[j++];
                            }
                        }


                        // Same dump as part 1, to part2.bin.
                        if (flag_factory_mode)
                        {
                            try
                            {
                                using (StreamWriter sw = new StreamWriter("part2.bin", false))
                                {
                                    sw.BaseStream.Write(part2_data, 0, part2_data.Length);
                                }
                            }
                            catch(Exception ex)
                            {
                                print_message(string.Format("save part2.bin failed:{0}！\r\n", ex.Message), Color.Red, true);
                            }
                        }

                        //download，需要自行保证size是odt_config.data_slice的整数倍，不足需要自行补足
                        stopwatch.Restart();
                        // Same masked and halved address as part 1; which part is written depends
                        // on the flash switch made above.
                        if (odt_write_flash_fast((app.bin_files[i].addr & 0x00FFFFFF) >> 1, odt_config.data_slice, part2_data) != 0)
                        {
                            print_message(string.Format("下载 {0} 数据失败！\r\n", app.bin_files[i].name), Color.DarkRed, true);
                            return;
                        }
                        stopwatch.Stop();
                        print_message($"{app.bin_files[i].name} 数据下载速度：{(int)(part2_data.Length / stopwatch.Elapsed.TotalSeconds)}B/S\r\n", Color.Blue, flag_factory_mode);


                        if (rbtn_update_cpu.Checked == true) break; //only update cpu image
                    }
                }//for

                // Only after both parts; a failure on either returns before the reboot command.
                print_message("运行应用...\r\n", Color.Blue, true);
                //download complete, end and reboot
                if (odt_end_and_reboot() != 0)
                {
                    print_message("运行应用失败！\r\n", Color.DarkRed, true);
                    return;
                }
                return;
            }//double flash

            //单FLASH

            print_message("下载单flash应用程序...\r\n", Color.Blue, true);

            //下载uart spl
            byte[] uart_spl_signle_flash = Properties.Resources.spv40_uart_spl_fast;
            print_message("发送SPL...\r\n", Color.Blue, flag_factory_mode);
            if (odt_write_ram(0x00000000, odt_config.data_slice, uart_spl_signle_flash) != 0)
            {
                print_message("发送SPL！\r\n", Color.DarkRed, true);
                return;
            }
            print_message("校验SPL...\r\n", Color.Blue, flag_factory_mode);
            // Read back length equals the SPL size, so the compare below stays in range.
            if (odt_read_ram(0x00000000, uart_spl_signle_flash.Length, odt_config.data_slice, out byte[] spl_single_flash) != 0)
            {
                print_message("校验SPL失败：读取SPL数据错误！\r\n", Color.DarkRed, true);
                return;
            }
            for (int i = 0; i < uart_spl_signle_flash.Length; i++)
            {
                if (uart_spl_signle_flash[i] != spl_single_flash[i])
                {
                    print_message("校验SPL失败：SPL数据异常！\r\n", Color.DarkRed, true);
                    return;
                }
            }
            //执行
            print_message("运行SPL...\r\n", Color.Blue, flag_factory_mode);
            if (odt_ram_jump(0x00000000) != 0)
            {
                print_message("运行SPL失败！\r\n", Color.DarkRed, true);
                return;
            }

            System.Threading.Thread.Sleep(10);//set spv40 after x ms           


            //change baudrate           
            my_serial_port.Close();
            // Same rate change as the two-part path; a failed reopen is only printed.
            my_serial_port.BaudRate = odt_config.spl_baud_rate;          
            try
            {
                my_serial_port.Open();
                my_serial_port.Write(new byte[] { 0x80 }, 0, 1);
                while (my_serial_port.BytesToWrite > 0) ;
            }
            catch (Exception ex)
            {
                print_message(ex.Message, Color.DarkRed, true);
            }       

            System.Threading.Thread.Sleep(10);//set spv40 after x ms

            // Only pins 24 to 29 are switched; the single-flash path never uses 32 to 37.
            if (odt_switch_flash(new byte[] { 24, 25, 26, 27, 28, 29 }, new byte[] { 1, 1, 1, 1, 1, 1 }) != 0)
            {
                print_message("初始化 FLASH PINS 失败！\r\n", Color.DarkRed, true);
                return;
            }


            //download image
            for (int i = 0; i < app.num_of_bin_files; i++)
            {
                if (app.bin_files[i].size != 0)
                {
                    print_message(string.Format("下载 {0} 数据...\r\n", app.bin_files[i].name), Color.Blue, true);

                    stopwatch.Restart();
                    //need to pad image to odt_config.data_slice
                    if (odt_write_flash_fast(app.bin_files[i].addr, odt_config.data_slice, app.bin_files[i].data) != 0)
                    {
                        print_message(string.Format("下载 {0} 数据失败！\r\n", app.bin_files[i].name), Color.DarkRed, true);
                        return;
                    }
                    stopwatch.Stop();
                    // Speed here uses the image's size field, not its data length.
                    print_message($"{app.bin_files[i].name} 数据下载速度：{(int)(app.bin_files[i].size / stopwatch.Elapsed.TotalSeconds)}B/S\r\n", Color.Blue, flag_factory_mode);


                    // Stops after the first image with a nonzero size when only the CPU image is
                    // to be updated.
                    if (rbtn_update_cpu.Checked == true) break; //only update cpu image

                }
            }//for

            print_message("运行应用...\r\n", Color.Blue, true);
            //download complete, end and reboot
            if (odt_end_and_reboot() != 0)
            {
                print_message("运行应用失败！\r\n", Color.DarkRed, true);
                return;
            }


            return;
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns, on success or failure alike; closing an
        /// already closed SerialPort does nothing, so the close is safe to call even when the open
        /// failed. Removing both handlers leaves the worker ready for the next download or upload.
        /// </summary>
        private void my_bgw_download_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            print_message("下载结束!\r\n\r\n", Color.Blue, true);
            if (rbtn_uart_update.Checked)
            {
                my_serial_port.Close();
            }
            else
            {
                spv40_hid.spv40_hid_close();
            }

            btn_download.Text = "下载";

            my_bgw.DoWork -= my_bgw_download_DoWork;
            my_bgw.RunWorkerCompleted -= my_bgw_download_RunWorkerCompleted;
        }


        /// <summary>
        /// Unlike download, the transport is opened here on the UI thread before the worker starts,
        /// USB gets one attempt rather than eleven, and buffer sizes are not set. The settings
        /// dialog must return OK.
        /// </summary>
        private void btn_upload_Click(object sender, EventArgs e)
        {
            if (my_bgw.IsBusy)
            {
                MessageBox.Show("当前正忙！", "tips");
                return;
            }

            var dialog = new upload_config();
            if (dialog.ShowDialog(this) != DialogResult.OK) return;            


            if (rbtn_uart_update.Checked)
            {
                try
                {
                    // Setting PortName while the port is still open from a previous run throws,
                    // and the catch reports it.
                    my_serial_port.PortName = cmb_port.Text;
                    my_serial_port.BaudRate = odt_config.serial_baud_rate;
                    my_serial_port.Open();
                }
                catch (Exception ex)
                {
                    print_message("通讯端口异常：" + ex.Message + "\r\n", Color.DarkRed, true);
                    return;
                }
            }
            else
            {
                try
                {
                    int ret = spv40_hid.spv40_hid_open(odt_config.device_vid, odt_config.device_pid);
                    if (ret != 0)
                    {
                        print_message("未能找到设备！\r\n", Color.DarkRed, true);
                        return;
                    }                  
                }
                catch (Exception ex)
                {
                    print_message("打开USB设备失败：" + ex.Message + "\r\n", Color.DarkRed, true);
                    return;
                }
            }
            // Set up after the transport is open, with the transport current at this point.
            my_odt.odt_init(my_serial_port, rbtn_uart_update.Checked, my_log);
            my_bgw.DoWork += my_bgw_upload_DoWork;
            my_bgw.RunWorkerCompleted += my_bgw_upload_RunWorkerCompleted;
            // The worker runs with no argument; what it reads comes from odt_config.
            my_bgw.RunWorkerAsync();
            btn_upload.Text = "读取中";
        }

        /// <summary>
        /// Handshakes, prints chip info in factory mode, reads read_length bytes from read_addr and
        /// writes them to read_data_file; any failure prints and returns, leaving cleanup to the
        /// completed handler.
        /// </summary>
        private void my_bgw_upload_DoWork(object sender, DoWorkEventArgs e)
        {
            byte[] except_chip_info;
            if (odt_connect(out except_chip_info) != 0)
            {
                print_message("连接失败！\r\n", Color.Blue, true);
                return;
            }

            // Same 11-word chip info layout as in download, needing at least 44 bytes of reply.
            uint[] chip_info = new uint[11];
            for (int i = 0; i < 11; i++)
            {
                chip_info[i] = BitConverter.ToUInt32(except_chip_info, i * 4);
            }
            var sb = new StringBuilder();
            sb.AppendLine("chip info:");
            sb.AppendLine(string.Format("capture={0}", chip_info[0]));
            sb.AppendLine(string.Format("version=0x{0:X8}", chip_info[1]));
            for (int i = 2; i < 10; i++)
            {
                sb.AppendLine(string.Format("efuse[{0}]=0x{1:X8}", i - 2, chip_info[i]));
            }
            sb.AppendLine(string.Format("chip id=0x{0:X8}", chip_info[10]));
            print_message(sb.ToString(), Color.Blue, flag_factory_mode);


            // Succeeds only when exactly read_length bytes come back, so the file always has the
            // requested size.
            if (odt_read_flash(odt_config.read_addr, odt_config.read_length, odt_config.data_slice, out byte[] datas) != 0)
            {
                print_message("读取数据失败！\r\n", Color.DarkRed, true);
                return;
            }

            try
            {
                // The file is truncated and the bytes go through BaseStream, so they are stored
                // raw with no text encoding.
                using (StreamWriter sw = new StreamWriter(odt_config.read_data_file, false))
                {
                    sw.BaseStream.Write(datas, 0, datas.Length);
                }
            }
            catch (Exception ex)
            {
                print_message(string.Format("保存数据失败：{0}\r\n", ex.Message), Color.DarkRed, true);
                return;
            }

            print_message(string.Format("已保存到：{0}\r\n", odt_config.read_data_file), Color.Blue, true);
        }

        /// <summary>
        /// Mirrors the download completion: closes the transport, restores the button text and
        /// removes the upload handlers.
        /// </summary>
        private void my_bgw_upload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            print_message("读取结束!\r\n\r\n", Color.Blue, true);
            if (rbtn_uart_update.Checked)
            {
                my_serial_port.Close();
            }
            else
            {
                spv40_hid.spv40_hid_close();
            }

            btn_upload.Text = "读取";
            my_bgw.DoWork -= my_bgw_upload_DoWork;
            my_bgw.RunWorkerCompleted -= my_bgw_upload_RunWorkerCompleted;
        }

        /// <summary>
        /// Only checks that the file exists; the dialog gets the path and is shown modally.
        /// </summary>
        private void btn_app_info_Click(object sender, EventArgs e)
        {
            if (File.Exists(cmb_app_files.Text) == false)
            {
                print_message("未能找到app文件！\r\n", Color.DarkRed, true);
                return;
            }
            var app_info_edit = new app_info_edit();
            app_info_edit.bin_file_name = cmb_app_files.Text;
            app_info_edit.ShowDialog(this);           
        }





        /// <summary>
        /// Wired to gbx_operate.Enter in InitializeComponent and has no body.
        /// </summary>
        private void gbx_operate_Enter(object sender, EventArgs e)
        {

        }



        #region
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(main_form));
            this.mnstp_main_form = new System.Windows.Forms.MenuStrip();
            this.文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.下载参数配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gbx_data = new System.Windows.Forms.GroupBox();
            this.btn_app_info = new System.Windows.Forms.Button();
            this.rbtn_update_app = new System.Windows.Forms.RadioButton();
            this.rbtn_update_cpu = new System.Windows.Forms.RadioButton();
            this.btn_load_app = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cmb_app_files = new System.Windows.Forms.ComboBox();
            this.gbx_operate = new System.Windows.Forms.GroupBox();
            this.rbtn_usb_update = new System.Windows.Forms.RadioButton();
            this.rbtn_uart_update = new System.Windows.Forms.RadioButton();
            this.btn_upload = new System.Windows.Forms.Button();
            this.btn_download = new System.Windows.Forms.Button();
            this.cmb_port = new System.Windows.Forms.ComboBox();
            this.gbx_message = new System.Windows.Forms.GroupBox();
            this.rtxb_message = new System.Windows.Forms.RichTextBox();
            this.cmsp_message = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.清除消息ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pgb_work = new System.Windows.Forms.ProgressBar();
            this.lbl_completed = new System.Windows.Forms.Label();
            this.mnstp_main_form.SuspendLayout();
            this.gbx_data.SuspendLayout();
            this.gbx_operate.SuspendLayout();
            this.gbx_message.SuspendLayout();
            this.cmsp_message.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnstp_main_form
            // 
            this.mnstp_main_form.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.文件ToolStripMenuItem,
            this.配置ToolStripMenuItem});
            this.mnstp_main_form.Location = new System.Drawing.Point(0, 0);
            this.mnstp_main_form.Name = "mnstp_main_form";
            this.mnstp_main_form.Size = new System.Drawing.Size(800, 25);
            this.mnstp_main_form.TabIndex = 0;
            this.mnstp_main_form.Text = "menuStrip1";
            // 
            // 文件ToolStripMenuItem
            // 
            this.文件ToolStripMenuItem.Name = "文件ToolStripMenuItem";
            this.文件ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.文件ToolStripMenuItem.Text = "文件";
            // 
            // 配置ToolStripMenuItem
            // 
            this.配置ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.下载参数配置ToolStripMenuItem});
            this.配置ToolStripMenuItem.Name = "配置ToolStripMenuItem";
            this.配置ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.配置ToolStripMenuItem.Text = "配置";
            // 
            // 下载参数配置ToolStripMenuItem
            // 
            this.下载参数配置ToolStripMenuItem.Name = "下载参数配置ToolStripMenuItem";
            this.下载参数配置ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.下载参数配置ToolStripMenuItem.Text = "下载参数配置";
            this.下载参数配置ToolStripMenuItem.Click += new System.EventHandler(this.下载参数配置ToolStripMenuItem_Click);
            // 
            // gbx_data
            // 
            this.gbx_data.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbx_data.Controls.Add(this.btn_app_info);
            this.gbx_data.Controls.Add(this.rbtn_update_app);
            this.gbx_data.Controls.Add(this.rbtn_update_cpu);
            this.gbx_data.Controls.Add(this.btn_load_app);
            this.gbx_data.Controls.Add(this.label1);
            this.gbx_data.Controls.Add(this.cmb_app_files);
            this.gbx_data.Location = new System.Drawing.Point(12, 28);
            this.gbx_data.Name = "gbx_data";
            this.gbx_data.Size = new System.Drawing.Size(597, 75);
            this.gbx_data.TabIndex = 1;
            this.gbx_data.TabStop = false;
            this.gbx_data.Text = "应用数据";
            // 
            // btn_app_info
            // 
            this.btn_app_info.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_app_info.Location = new System.Drawing.Point(501, 47);
            this.btn_app_info.Name = "btn_app_info";
            this.btn_app_info.Size = new System.Drawing.Size(90, 23);
            this.btn_app_info.TabIndex = 24;
            this.btn_app_info.Text = "应用信息编辑";
            this.btn_app_info.UseVisualStyleBackColor = true;
            this.btn_app_info.Click += new System.EventHandler(this.btn_app_info_Click);
            // 
            // rbtn_update_app
            // 
            this.rbtn_update_app.AutoSize = true;
            this.rbtn_update_app.Location = new System.Drawing.Point(142, 46);
            this.rbtn_update_app.Name = "rbtn_update_app";
            this.rbtn_update_app.Size = new System.Drawing.Size(89, 16);
            this.rbtn_update_app.TabIndex = 23;
            this.rbtn_update_app.Text = "升级整个APP";
            this.rbtn_update_app.UseVisualStyleBackColor = true;
            // 
            // rbtn_update_cpu
            // 
            this.rbtn_update_cpu.AutoSize = true;
            this.rbtn_update_cpu.Checked = true;
            this.rbtn_update_cpu.Location = new System.Drawing.Point(35, 46);
            this.rbtn_update_cpu.Name = "rbtn_update_cpu";
            this.rbtn_update_cpu.Size = new System.Drawing.Size(101, 16);
            this.rbtn_update_cpu.TabIndex = 22;
            this.rbtn_update_cpu.TabStop = true;
            this.rbtn_update_cpu.Text = "仅升级CPU数据";
            this.rbtn_update_cpu.UseVisualStyleBackColor = true;
            // 
            // btn_load_app
            // 
            this.btn_load_app.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_load_app.Location = new System.Drawing.Point(516, 18);
            this.btn_load_app.Name = "btn_load_app";
            this.btn_load_app.Size = new System.Drawing.Size(75, 23);
            this.btn_load_app.TabIndex = 19;
            this.btn_load_app.Text = "载入";
            this.btn_load_app.UseVisualStyleBackColor = true;
            this.btn_load_app.Click += new System.EventHandler(this.btn_load_app_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(23, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "APP";
            // 
            // cmb_app_files
            // 
            this.cmb_app_files.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_app_files.FormattingEnabled = true;
            this.cmb_app_files.Location = new System.Drawing.Point(35, 20);
            this.cmb_app_files.Name = "cmb_app_files";
            this.cmb_app_files.Size = new System.Drawing.Size(475, 20);
            this.cmb_app_files.TabIndex = 0;
            // 
            // gbx_operate
            // 
            this.gbx_operate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.gbx_operate.Controls.Add(this.rbtn_usb_update);
            this.gbx_operate.Controls.Add(this.rbtn_uart_update);
            this.gbx_operate.Controls.Add(this.btn_upload);
            this.gbx_operate.Controls.Add(this.btn_download);
            this.gbx_operate.Controls.Add(this.cmb_port);
            this.gbx_operate.Location = new System.Drawing.Point(615, 28);
            this.gbx_operate.Name = "gbx_operate";
            this.gbx_operate.Size = new System.Drawing.Size(173, 75);
            this.gbx_operate.TabIndex = 2;
            this.gbx_operate.TabStop = false;
            this.gbx_operate.Text = "操作";
            this.gbx_operate.Enter += new System.EventHandler(this.gbx_operate_Enter);
            // 
            // rbtn_usb_update
            // 
            this.rbtn_usb_update.AutoSize = true;
            this.rbtn_usb_update.Enabled = false;
            this.rbtn_usb_update.Location = new System.Drawing.Point(126, 21);
            this.rbtn_usb_update.Name = "rbtn_usb_update";
            this.rbtn_usb_update.Size = new System.Drawing.Size(41, 16);
            this.rbtn_usb_update.TabIndex = 22;
            this.rbtn_usb_update.Text = "USB";
            this.rbtn_usb_update.UseVisualStyleBackColor = true;
            // 
            // rbtn_uart_update
            // 
            this.rbtn_uart_update.AutoSize = true;
            this.rbtn_uart_update.Checked = true;
            this.rbtn_uart_update.Location = new System.Drawing.Point(6, 21);
            this.rbtn_uart_update.Name = "rbtn_uart_update";
            this.rbtn_uart_update.Size = new System.Drawing.Size(47, 16);
            this.rbtn_uart_update.TabIndex = 21;
            this.rbtn_uart_update.TabStop = true;
            this.rbtn_uart_update.Text = "串口";
            this.rbtn_uart_update.UseVisualStyleBackColor = true;
            // 
            // btn_upload
            // 
            this.btn_upload.Location = new System.Drawing.Point(87, 46);
            this.btn_upload.Name = "btn_upload";
            this.btn_upload.Size = new System.Drawing.Size(75, 23);
            this.btn_upload.TabIndex = 20;
            this.btn_upload.Text = "读取";
            this.btn_upload.UseVisualStyleBackColor = true;
            this.btn_upload.Click += new System.EventHandler(this.btn_upload_Click);
            // 
            // btn_download
            // 
            this.btn_download.Location = new System.Drawing.Point(6, 46);
            this.btn_download.Name = "btn_download";
            this.btn_download.Size = new System.Drawing.Size(75, 23);
            this.btn_download.TabIndex = 19;
            this.btn_download.Text = "下载";
            this.btn_download.UseVisualStyleBackColor = true;
            this.btn_download.Click += new System.EventHandler(this.btn_download_Click);
            // 
            // cmb_port
            // 
            this.cmb_port.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_port.FormattingEnabled = true;
            this.cmb_port.Location = new System.Drawing.Point(53, 20);
            this.cmb_port.Name = "cmb_port";
            this.cmb_port.Size = new System.Drawing.Size(67, 20);
            this.cmb_port.TabIndex = 1;
            this.cmb_port.Click += new System.EventHandler(this.cmb_port_Click);
            // 
            // gbx_message
            // 
            this.gbx_message.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbx_message.Controls.Add(this.rtxb_message);
            this.gbx_message.Location = new System.Drawing.Point(12, 109);
            this.gbx_message.Name = "gbx_message";
            this.gbx_message.Size = new System.Drawing.Size(776, 300);
            this.gbx_message.TabIndex = 3;
            this.gbx_message.TabStop = false;
            this.gbx_message.Text = "信息";
            // 
            // rtxb_message
            // 
            this.rtxb_message.ContextMenuStrip = this.cmsp_message;
            this.rtxb_message.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtxb_message.Location = new System.Drawing.Point(3, 17);
            this.rtxb_message.Name = "rtxb_message";
            this.rtxb_message.Size = new System.Drawing.Size(770, 280);
            this.rtxb_message.TabIndex = 0;
            this.rtxb_message.Text = "";
            // 
            // cmsp_message
            // 
            this.cmsp_message.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.清除消息ToolStripMenuItem});
            this.cmsp_message.Name = "cmsp_message";
            this.cmsp_message.Size = new System.Drawing.Size(125, 26);
            // 
            // 清除消息ToolStripMenuItem
            // 
            this.清除消息ToolStripMenuItem.Name = "清除消息ToolStripMenuItem";
            this.清除消息ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.清除消息ToolStripMenuItem.Text = "清除消息";
            this.清除消息ToolStripMenuItem.Click += new System.EventHandler(this.清除消息ToolStripMenuItem_Click);
            // 
            // pgb_work
            // 
            this.pgb_work.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgb_work.Location = new System.Drawing.Point(12, 415);
            this.pgb_work.Name = "pgb_work";
            this.pgb_work.Size = new System.Drawing.Size(741, 23);
            this.pgb_work.TabIndex = 4;
            // 
            // lbl_completed
            // 
            this.lbl_completed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_completed.AutoSize = true;
            this.lbl_completed.Location = new System.Drawing.Point(759, 420);
            this.lbl_completed.Name = "lbl_completed";
            this.lbl_completed.Size = new System.Drawing.Size(29, 12);
            this.lbl_completed.TabIndex = 5;
            this.lbl_completed.Text = "100%";
            // 
            // main_form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.lbl_completed);
            this.Controls.Add(this.pgb_work);
            this.Controls.Add(this.gbx_message);
            this.Controls.Add(this.gbx_operate);
            this.Controls.Add(this.gbx_data);
            this.Controls.Add(this.mnstp_main_form);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mnstp_main_form;
            this.MinimumSize = new System.Drawing.Size(480, 320);
            this.Name = "main_form";
            this.Text = "SPV40_ODT_V0.9.0";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.main_form_FormClosing);
            this.Load += new System.EventHandler(this.main_form_Load);
            this.mnstp_main_form.ResumeLayout(false);
            this.mnstp_main_form.PerformLayout();
            this.gbx_data.ResumeLayout(false);
            this.gbx_data.PerformLayout();
            this.gbx_operate.ResumeLayout(false);
            this.gbx_operate.PerformLayout();
            this.gbx_message.ResumeLayout(false);
            this.cmsp_message.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip mnstp_main_form;
        private System.Windows.Forms.ToolStripMenuItem 文件ToolStripMenuItem;
        private System.Windows.Forms.GroupBox gbx_data;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmb_app_files;
        private System.Windows.Forms.GroupBox gbx_operate;
        private System.Windows.Forms.ComboBox cmb_port;
        private System.Windows.Forms.GroupBox gbx_message;
        private System.Windows.Forms.RichTextBox rtxb_message;
        /// <summary>
        /// Public together with lbl_completed, and updated only through odt_set_progress.
        /// </summary>
        public System.Windows.Forms.ProgressBar pgb_work;
        public System.Windows.Forms.Label lbl_completed;
        private System.Windows.Forms.Button btn_load_app;
        private System.Windows.Forms.Button btn_upload;
        private System.Windows.Forms.Button btn_download;
        private System.Windows.Forms.ToolStripMenuItem 配置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载参数配置ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip cmsp_message;
        private System.Windows.Forms.ToolStripMenuItem 清除消息ToolStripMenuItem;
        private System.Windows.Forms.RadioButton rbtn_update_app;
        private System.Windows.Forms.RadioButton rbtn_update_cpu;
        private System.Windows.Forms.RadioButton rbtn_usb_update;
        private System.Windows.Forms.RadioButton rbtn_uart_update;
        private System.Windows.Forms.Button btn_app_info;

        #endregion

        /// <summary>
        /// Invoke runs the update on the UI thread and blocks the caller until it is done. Value
        /// keeps the bar's default range of 0 to 100 and throws outside it; callers pass done times
        /// 100 over total, which stays in range.
        /// </summary>
        public void odt_set_progress(int percentage)
        {
            if (this.InvokeRequired)
            {
                //UI线程会调用invokerequired进行判断，如果返回错误。才能启动一个线程执行
                this.Invoke(new Action(() =>
                {
                    pgb_work.Value = percentage;
                    lbl_completed.Text = pgb_work.Value.ToString() + "%";
                }));
            }
            else
            {
                pgb_work.Value = percentage;
                lbl_completed.Text = pgb_work.Value.ToString() + "%";
            }
        }

        /// <summary>
        /// Returns 0 on success and -1 otherwise; chip_info starts empty so a failure still gives
        /// callers an array. Over serial it tries up to 11 rounds, each writing one 0x80 byte,
        /// busy-waiting until it is sent and then running the handshake; over USB it tries once. A
        /// serial write error returns -1 at once, without the fail message.
        /// </summary>
        public int odt_connect(out byte[] chip_info)
        {
            chip_info = new byte[0];
            print_message("handshake...\r\n", Color.Blue, flag_factory_mode);

            int counter = 0;
            bool flag_hand_shake_ok = false;
            if (rbtn_uart_update.Checked)
            {
                //handshake
                do
                {
                    try
                    {
                        my_serial_port.Write(new byte[] { 0x80 }, 0, 1);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine($"\r\n{ex.Message} @\r\n{ex.StackTrace}\r\n");
                        return -1;
                    }
                    while (my_serial_port.BytesToWrite > 0) ;

                    if (my_odt.odt_cmd_handshake(out chip_info) == 0)
                    {
                        flag_hand_shake_ok = true;
                        break;
                    }

                    counter++;
                } while (counter <= 10);
            }
            else
            {
                if (my_odt.odt_cmd_handshake(out chip_info) == 0)
                    flag_hand_shake_ok = true;
                else
                    flag_hand_shake_ok = false;
            }
            if (flag_hand_shake_ok)
            {
                print_message("handshake ok!\r\n", Color.Blue, flag_factory_mode);
                return 0;
            }
            else
            {
                print_message("handshake fail!\r\n", Color.DarkRed, flag_factory_mode);
                return -1;
            }
        }

        /// <summary>
        /// Sets the write area for the whole length first, then sends the data one slice per
        /// command, stopping at the first failure. Example: 1000 bytes with slice 256 go as 256,
        /// 256, 256 and 232, and progress shows 25, 51, 76 and 100.
        /// </summary>
        public int odt_write_flash(uint start_addr, int slice, byte[] datas)
        {
            odt_set_progress(0);
            if (my_odt.odt_cmd_set_flash_write_area(start_addr, datas.Length, slice) != 0)
            {
                print_message($"set data failed at {start_addr:X}\r\n", Color.DarkRed, flag_factory_mode);
                return -1;
            }

            int counter = 0;
            while (counter < datas.Length)
            {
                //check length
                int remain_bytes = datas.Length - counter;
                byte[] block_datas;
                if (remain_bytes >= slice)
                {
                    block_datas = datas.Skip(counter).Take(slice).ToArray();
                    counter += slice;
                }
                else
                {
                    block_datas = datas.Skip(counter).Take(remain_bytes).ToArray();
                    counter += remain_bytes;
                }

                if (my_odt.odt_cmd_write_flash_data(block_datas) != 0)
                {
                    // Prints the address where the failed block starts: with start 0x1000, 1000
                    // bytes and slice 256, a failing third block has 488 bytes remaining, giving
                    // 0x1000 + 512 = 0x1200.
                    print_message($"write data failed at {start_addr + datas.Length - remain_bytes:X}\r\n", Color.DarkRed, flag_factory_mode);
                    return -1;
                }

                odt_set_progress(counter * 100 / datas.Length);
            }



            return 0;
        }
        /// <summary>
        /// Resets the shared pipeline state, builds all requests on t0 while this thread sends the
        /// set-area command, then lets t1 write requests while this thread reads replies straight
        /// from the serial port. Each reply must arrive within 500 ms, carry the write-data
        /// response code and a zero status byte. Any failure sets flag_recv_error so t1 stops, and
        /// returns -1. An empty array makes no requests, so the loop is skipped and 0 is returned.
        /// </summary>
        public int odt_write_flash_fast(uint start_addr, int slice, byte[] datas)
        {
            odt_set_progress(0);

            msg_send_queue.Clear();
            msg_recv_queue.Clear();
            msg_online_count = 0;
            flag_recv_error = false;

            //thread arg prepare
            thread_arg arg = new thread_arg();
            arg.data = datas;
            arg.slice = slice;

            //prepare msgs
            Thread t0 = new Thread(thread_prepare_msg);
            // t0 touches only msg_send_queue, which this thread leaves alone until the Join below,
            // so the set-area exchange can overlap with building the requests.
            t0.Start(arg);

            if (my_odt.odt_cmd_set_flash_write_area(start_addr, datas.Length, slice) != 0)
            {
                print_message($"set data failed at {start_addr:X}\r\n", Color.DarkRed, flag_factory_mode);
                return -1;
            }

            // Needed before sending and before the loop compares counts: until t0 ends,
            // msg_send_queue is still growing and its Count is not the total.
            t0.Join();

            Thread t1 = new Thread(thread_send_process);
            t1.Start();

            //wait for recv message

            while (msg_recv_queue.Count != msg_send_queue.Count)
            {
                // A fresh parser per reply; msg_recv_handler takes one byte at a time and returns
                // true when a whole message has arrived.
                message msg = new message();

                //await respond
                bool msg_recv_ok = false;
                // The 500 ms starts when the wait for this reply begins, and BytesToRead is polled
                // in a busy loop until then.
                DateTime timeout = DateTime.Now.AddMilliseconds(500);
                do
                {
                    while (my_serial_port.BytesToRead > 0)
                    {
                        byte data = (byte)my_serial_port.ReadByte();
                        // The inner loop stops right after a message completes, so bytes of the
                        // next reply stay in the port buffer for the next parser.
                        if (msg.msg_recv_handler(data))
                        {
                            msg_recv_ok = true;
                            break;
                        }
                    }
                } while (DateTime.Now < timeout && msg_recv_ok == false);

                // The flag makes t1's loop end; with data unanswered the method gives up rather
                // than resending.
                if (msg_recv_ok == false)
                {
                    flag_recv_error = true;
                    //thread timeout 中断         
                    Debug.WriteLine("Receive message timeout!");
                    Debug.WriteLine($"msg_recv_queue.Count={msg_recv_queue.Count},msg_send_queue.Count={msg_send_queue.Count}");
                    return -1;
                }

                //message got
                lock (msg_recv_queue)
                {
                    msg_recv_queue.Add(msg);
                }

                //checkout
                if (msg.msg_head.cmd != (message.MSG_CMD_WRITE_FLASH_DATA | message.msg_cmd_type_rsp))
                {
                    flag_recv_error = true;
                    Debug.WriteLine("CMD_CODE error!");                    
                    return -1;
                }
                // The first content byte is the device's status; any nonzero value fails the whole
                // write.
                if (msg.msg_body.content[0] != 0)
                {
                    flag_recv_error = true;
                    Debug.WriteLine("STATUS_CODE error!");
                    return -1;
                }

                //print progress
                odt_set_progress(msg_recv_queue.Count * 100 / msg_send_queue.Count);

                //update number
                lock (msg_online_count_lock)
                {
                    // A reply with nothing counted in flight means more replies than requests, so
                    // the write fails.
                    if (msg_online_count > 0)
                    {
                        msg_online_count--;
                    }
                    else
                    {
                        flag_recv_error = true;
                        Debug.WriteLine("Should not be here!!!");
                        return -1;
                    }
                }
            }


            return 0;
        }
        /// <summary>
        /// Writes requests in queue order while fewer than four are unanswered, spinning with no
        /// sleep while the limit is reached, and exits once every request is written or the receive
        /// loop sets flag_recv_error. A write exception ends the thread quietly; the receive loop
        /// then times out. Example: with 20 requests it writes 4, then one more after each accepted
        /// reply.
        /// </summary>
        public void thread_send_process()
        {
            //send
            byte[] send_datas;

            int counter = 0;
            while (flag_recv_error == false)
            {
                //check
                if (msg_online_count < 4)
                {
                    if (counter >= msg_send_queue.Count)
                    {
                        break;
                    }
                    send_datas = msg_send_queue[counter].msg_to_array();
                    counter++;
                    // Counted before the write, so a reply that comes at once finds it in flight.
                    lock (msg_online_count_lock)
                    {
                        msg_online_count++;
                    }

                    try
                    {
                        my_serial_port.Write(send_datas, 0, send_datas.Length);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine($"\r\n{ex.Message} @\r\n{ex.StackTrace}\r\n");
                        return;
                    }
                }
            }

            return;
        }
        /// <summary>
        /// Cuts the data into slices as odt_write_flash does and queues one write-flash-data
        /// request per slice, so 1000 bytes with slice 256 make 4 requests; the two middle
        /// arguments of msg_create are 0 for every request.
        /// </summary>
        public void thread_prepare_msg(object arg)
        {
            byte[] datas = (arg as thread_arg).data;
            int slice = (arg as thread_arg).slice;

            int counter = 0;
            while (counter < datas.Length)
            {
                //check length
                int remain_bytes = datas.Length - counter;
                byte[] block_datas;
                if (remain_bytes >= slice)
                {
                    block_datas = datas.Skip(counter).Take(slice).ToArray();
                    counter += slice;
                }
                else
                {
                    block_datas = datas.Skip(counter).Take(remain_bytes).ToArray();
                    counter += remain_bytes;
                }
                message msg = new message();
                msg.msg_create(message.MSG_CMD_WRITE_FLASH_DATA | message.msg_cmd_type_req, 0, 0, block_datas);
                msg_send_queue.Add(msg);
            }
        }

        /// <summary>
        /// Sets the read area, then reads packet after packet, ceil(length / slice), adding each to
        /// a list; the total must equal length exactly or -1 is returned with datas left empty.
        /// Example: 1000 bytes at slice 256 is 4 packets. A length of 0 reads nothing and returns
        /// an empty array with 0.
        /// </summary>
        public int odt_read_flash(uint start_addr, int length, int slice, out byte[] datas)
        {
            if(my_odt.is_serial_update==false)
            {
                //force to 256 bytes which is the most optimized speed
                slice = 256;
            }

            odt_set_progress(0);

            datas = new byte[0];
            List<byte> bytes_list = new List<byte>();

            if (my_odt.odt_cmd_set_flash_read_area(start_addr, length, slice) != 0)
            {
                print_message($"set area failed!\r\n", Color.DarkRed, flag_factory_mode);
                return -1;
            }

            int packets = (length + slice - 1) / slice;
            for (int i = 0; i < packets; i++)
            {
                if (my_odt.odt_cmd_read_flash_data(out byte[] received_data) != 0)
                {
                    print_message($"read data failed!\r\n", Color.DarkRed, flag_factory_mode);
                    return -1;
                }

                //accumulate received datas
                bytes_list.AddRange(received_data);

                // Progress by packets done, as (i + 1) * 100 / packets.
                odt_set_progress((i + 1) * 100 / packets);
            }

            if (bytes_list.Count != length)
            {
                print_message("received data's length error!\r\n", Color.DarkRed, flag_factory_mode);
                return -1;
            }

            datas = bytes_list.ToArray();
            return 0;
        }
        /// <summary>
        /// Returns the command's status as given; callers here treat 0 as success.
        /// </summary>
        public int odt_end_and_reboot()
        {
            return my_odt.odt_cmd_end_and_reboot();
        }

        /// <summary>
        /// Passes straight through to my_odt and returns its status.
        /// </summary>
        public int odt_read_flash_id(out uint id)
        {
            return my_odt.odt_cmd_read_flash_id(out id);
        }
        public int odt_read_flash_sr(out uint sr)
        {
            return my_odt.odt_cmd_read_flash_sr(out sr);
        }
        public int odt_write_flash_sr(uint sr)
        {
            return my_odt.odt_cmd_write_flash_sr(sr);
        }


        /// <summary>
        /// Same slicing and progress as odt_write_flash, but with the RAM area and RAM data
        /// commands; here it carries the SPL, the RAM boot image and the 4-byte register write,
        /// which with a slice of 4 or more goes in a single block.
        /// </summary>
        public int odt_write_ram(uint start_addr, int slice, byte[] datas)
        {
            odt_set_progress(0);
            if (my_odt.odt_cmd_set_ram_write_area(start_addr, datas.Length, slice) != 0)
            {
                print_message($"set area failed at {start_addr:X}\r\n", Color.DarkRed, flag_factory_mode);
                return -1;
            }

            int counter = 0;
            while (counter < datas.Length)
            {
                //check length
                int remain_bytes = datas.Length - counter;
                byte[] block_datas;
                if (remain_bytes >= slice)
                {
                    block_datas = datas.Skip(counter).Take(slice).ToArray();
                    counter += slice;
                }
                else
                {
                    block_datas = datas.Skip(counter).Take(remain_bytes).ToArray();
                    counter += remain_bytes;
                }

                if (my_odt.odt_cmd_write_ram_data(block_datas) != 0)
                {
                    print_message($"write data failed at {start_addr + datas.Length - remain_bytes:X}\r\n", Color.DarkRed, flag_factory_mode);
                    return -1;
                }

                odt_set_progress(counter * 100 / datas.Length);
            }

            return 0;
        }
        /// <summary>
        /// Same packet count and exact-length check as odt_read_flash, with the RAM area and RAM
        /// data commands; download uses it to read back the SPL and RAM boot images for comparison.
        /// </summary>
        public int odt_read_ram(uint start_addr, int length, int slice, out byte[] datas)
        {
            if (my_odt.is_serial_update == false)
            {
                //force to 256 bytes which is the most optimized speed
                slice = 256;
            }

            odt_set_progress(0);

            datas = new byte[0];
            List<byte> bytes_list = new List<byte>();

            if (my_odt.odt_cmd_set_ram_read_area(start_addr, length, slice) != 0)
            {
                print_message($"set area failed!\r\n", Color.DarkRed, flag_factory_mode);
                return -1;
            }

            int packets = (length + slice - 1) / slice;
            for (int i = 0; i < packets; i++)
            {
                if (my_odt.odt_cmd_read_ram_data(out byte[] received_data) != 0)
                {
                    print_message($"read data failed!\r\n", Color.DarkRed, flag_factory_mode);
                    return -1;
                }

                //accumulate received datas
                bytes_list.AddRange(received_data);

                odt_set_progress((i + 1) * 100 / packets);
            }

            if (bytes_list.Count != length)
            {
                print_message("received data's length error!\r\n", Color.DarkRed, flag_factory_mode);
                return -1;
            }

            datas = bytes_list.ToArray();
            return 0;
        }
        /// <summary>
        /// Called after a verified RAM write; the download path jumps to address 0 for the SPL and
        /// to ram_boot_entry_addr for RAM boot.
        /// </summary>
        public int odt_ram_jump(uint addr)
        {
            return my_odt.odt_cmd_ram_jump(addr);
        }
        /// <summary>
        /// pins and mfps are matched by index and passed on unchanged; download always passes six
        /// pins, each with value 1.
        /// </summary>
        public int odt_switch_flash(byte[] pins, byte[] mfps)
        {
            return my_odt.odt_cmd_switch_flash(pins, mfps);
        }

    }
}
