/*
 * Edits the download settings stored in the owning main form's odt_config through a modal dialog.
 * On load every control is filled from odt_config. 确定 parses all fields and writes them back
 * before closing with OK, while 取消 closes with Cancel and leaves odt_config as it was. Both
 * handlers reach odt_config through Owner, so the owner must be a main_form.
 */
using System;
using System.Windows.Forms;

namespace spv40_odt
{
    public partial class download_config : Form
    {
        public download_config()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs when the form loads, so Owner has to be set before the dialog is shown, for example
        /// by passing the main form to ShowDialog.
        /// </summary>
        private void download_config_Load(object sender, EventArgs e)
        {
            main_form main;
            main = Owner as main_form;
            cmb_data_slice.Text = main.odt_config.data_slice.ToString();
            cmb_port_baud.Text = main.odt_config.serial_baud_rate.ToString();
            cmb_spl_baud.Text = main.odt_config.spl_baud_rate.ToString();
            // X4 pads to four upper-case hex digits, so a VID of 4660 shows as 1234, the same form
            // the hex parse in btn_box_ok_Click reads back.
            txb_device_vid.Text = main.odt_config.device_vid.ToString("X4");
            txb_device_pid.Text = main.odt_config.device_pid.ToString("X4");
            chb_use_ram_boot.Checked = main.odt_config.use_ram_boot;
            txb_ram_boot_file.Text = main.odt_config.ram_boot_file;
            txb_ram_boot_load_addr.Text = main.odt_config.ram_boot_load_addr.ToString("X8");
            txb_ram_boot_entry_addr.Text = main.odt_config.ram_boot_entry_addr.ToString("X8");
            chb_ram_boot_auto_run.Checked = main.odt_config.ram_boot_auto_run;
        }
        private void btn_box_ok_Click(object sender, EventArgs e)
        {
            main_form main;
            main = Owner as main_form;

            // Fields are parsed into locals and stored in odt_config only once all of them pass, so
            // a rejected entry followed by 取消 leaves the settings as they were.
            int data_slice, serial_baud_rate, spl_baud_rate;
            UInt16 device_vid, device_pid;
            UInt32 ram_boot_load_addr, ram_boot_entry_addr;
            // Checks stop at the first field that fails, show its message and return with the
            // dialog still open. Both baud combo boxes accept typed text, so any integer passes
            // here, not only the listed rates.
            if (!int.TryParse(cmb_data_slice.Text, out data_slice))
            {
                MessageBox.Show("数据分片格式错误！", "tips");
                return;
            }
            if (!int.TryParse(cmb_port_baud.Text, out serial_baud_rate))
            {
                MessageBox.Show("波特率格式错误！", "tips");
                return;
            }
            if (!int.TryParse(cmb_spl_baud.Text, out spl_baud_rate))
            {
                MessageBox.Show("SPL波特率格式错误！", "tips");
                return;
            }
            // HexNumber reads the digits without a 0x prefix and allows surrounding spaces. "1A2B"
            // gives 6699, and anything above FFFF fails as an overflow.
            if (!UInt16.TryParse(txb_device_vid.Text, System.Globalization.NumberStyles.HexNumber, null, out device_vid))
            {
                MessageBox.Show("设备VID格式错误！", "tips");
                return;
            }
            if (!UInt16.TryParse(txb_device_pid.Text, System.Globalization.NumberStyles.HexNumber, null, out device_pid))
            {
                MessageBox.Show("设备PID格式错误！", "tips");
                return;
            }
            // Both addresses are parsed the same way into 32-bit values from 00000000 to FFFFFFFF.
            if (!UInt32.TryParse(txb_ram_boot_load_addr.Text, System.Globalization.NumberStyles.HexNumber, null, out ram_boot_load_addr))
            {
                MessageBox.Show("载入地址格式错误！", "tips");
                return;
            }
            if (!UInt32.TryParse(txb_ram_boot_entry_addr.Text, System.Globalization.NumberStyles.HexNumber, null, out ram_boot_entry_addr))
            {
                MessageBox.Show("执行入口格式错误！", "tips");
                return;
            }
            main.odt_config.data_slice = data_slice;
            main.odt_config.serial_baud_rate = serial_baud_rate;
            main.odt_config.spl_baud_rate = spl_baud_rate;
            main.odt_config.device_vid = device_vid;
            main.odt_config.device_pid = device_pid;
            main.odt_config.use_ram_boot = chb_use_ram_boot.Checked;
            main.odt_config.ram_boot_file = txb_ram_boot_file.Text;
            main.odt_config.ram_boot_load_addr = ram_boot_load_addr;
            main.odt_config.ram_boot_entry_addr = ram_boot_entry_addr;
            main.odt_config.ram_boot_auto_run = chb_ram_boot_auto_run.Checked;
            // Setting DialogResult on a modal form closes it and returns OK to the caller's
            // ShowDialog.
            DialogResult = DialogResult.OK;
        }

        private void btn_box_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Only OK in the file dialog replaces the path, and cancelling keeps the current text.
        /// </summary>
        private void btn_select_ram_boot_Click(object sender, EventArgs e)
        {
            OpenFileDialog OpenFileDia = new OpenFileDialog();
            OpenFileDia.Filter = "all|*.*";
            OpenFileDia.Title = "选择RAM_BOOT程序";
            if (OpenFileDia.ShowDialog() == DialogResult.OK)
            {
                txb_ram_boot_file.Text = OpenFileDia.FileName;
            }
            OpenFileDia.Dispose();
        }
    }
}
