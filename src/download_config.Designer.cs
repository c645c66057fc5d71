namespace spv40_odt
{
    partial class download_config
    {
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
            this.label1 = new System.Windows.Forms.Label();
            this.cmb_port_baud = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmb_data_slice = new System.Windows.Forms.ComboBox();
            this.tbctl_download_config = new System.Windows.Forms.TabControl();
            this.tbpg_generate = new System.Windows.Forms.TabPage();
            this.tbpg_uart_download = new System.Windows.Forms.TabPage();
            this.cmb_spl_baud = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbpg_usb_download = new System.Windows.Forms.TabPage();
            this.txb_device_vid = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txb_device_pid = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbpg_other = new System.Windows.Forms.TabPage();
            this.chb_use_ram_boot = new System.Windows.Forms.CheckBox();
            this.gbx_ram_boot = new System.Windows.Forms.GroupBox();
            this.btn_select_ram_boot = new System.Windows.Forms.Button();
            this.chb_ram_boot_auto_run = new System.Windows.Forms.CheckBox();
            this.txb_ram_boot_file = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txb_ram_boot_entry_addr = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txb_ram_boot_load_addr = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btn_box_ok = new System.Windows.Forms.Button();
            this.btn_box_cancel = new System.Windows.Forms.Button();
            this.tbctl_download_config.SuspendLayout();
            this.tbpg_generate.SuspendLayout();
            this.tbpg_uart_download.SuspendLayout();
            this.tbpg_usb_download.SuspendLayout();
            this.tbpg_other.SuspendLayout();
            this.gbx_ram_boot.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "波特率";
            // 
            // cmb_port_baud
            // 
            this.cmb_port_baud.FormattingEnabled = true;
            this.cmb_port_baud.Items.AddRange(new object[] {
            "9600",
            "115200",
            "1000000",
            "1500000",
            "2000000",
            "3000000"});
            this.cmb_port_baud.Location = new System.Drawing.Point(68, 6);
            this.cmb_port_baud.Name = "cmb_port_baud";
            this.cmb_port_baud.Size = new System.Drawing.Size(100, 20);
            this.cmb_port_baud.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "数据分片";
            // 
            // cmb_data_slice
            // 
            this.cmb_data_slice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_data_slice.FormattingEnabled = true;
            this.cmb_data_slice.Items.AddRange(new object[] {
            "256",
            "512",
            "1024",
            "2048",
            "4096"});
            this.cmb_data_slice.Location = new System.Drawing.Point(65, 6);
            this.cmb_data_slice.Name = "cmb_data_slice";
            this.cmb_data_slice.Size = new System.Drawing.Size(80, 20);
            this.cmb_data_slice.TabIndex = 3;
            // 
            // tbctl_download_config
            // 
            this.tbctl_download_config.Controls.Add(this.tbpg_generate);
            this.tbctl_download_config.Controls.Add(this.tbpg_uart_download);
            this.tbctl_download_config.Controls.Add(this.tbpg_usb_download);
            this.tbctl_download_config.Controls.Add(this.tbpg_other);
            this.tbctl_download_config.Location = new System.Drawing.Point(12, 12);
            this.tbctl_download_config.Name = "tbctl_download_config";
            this.tbctl_download_config.SelectedIndex = 0;
            this.tbctl_download_config.Size = new System.Drawing.Size(440, 228);
            this.tbctl_download_config.TabIndex = 2;
            // 
            // tbpg_generate
            // 
            this.tbpg_generate.Controls.Add(this.cmb_data_slice);
            this.tbpg_generate.Controls.Add(this.label2);
            this.tbpg_generate.Location = new System.Drawing.Point(4, 22);
            this.tbpg_generate.Name = "tbpg_generate";
            this.tbpg_generate.Padding = new System.Windows.Forms.Padding(3);
            this.tbpg_generate.Size = new System.Drawing.Size(432, 202);
            this.tbpg_generate.TabIndex = 0;
            this.tbpg_generate.Text = "通用";
            this.tbpg_generate.UseVisualStyleBackColor = true;
            // 
            // tbpg_uart_download
            // 
            this.tbpg_uart_download.Controls.Add(this.cmb_spl_baud);
            this.tbpg_uart_download.Controls.Add(this.label8);
            this.tbpg_uart_download.Controls.Add(this.cmb_port_baud);
            this.tbpg_uart_download.Controls.Add(this.label1);
            this.tbpg_uart_download.Location = new System.Drawing.Point(4, 22);
            this.tbpg_uart_download.Name = "tbpg_uart_download";
            this.tbpg_uart_download.Padding = new System.Windows.Forms.Padding(3);
            this.tbpg_uart_download.Size = new System.Drawing.Size(432, 202);
            this.tbpg_uart_download.TabIndex = 1;
            this.tbpg_uart_download.Text = "串口下载";
            this.tbpg_uart_download.UseVisualStyleBackColor = true;
            // 
            // cmb_spl_baud
            // 
            this.cmb_spl_baud.FormattingEnabled = true;
            this.cmb_spl_baud.Items.AddRange(new object[] {
            "115200",
            "1000000",
            "1500000",
            "2000000",
            "3000000",
            "4000000",
            "6000000"});
            this.cmb_spl_baud.Location = new System.Drawing.Point(68, 32);
            this.cmb_spl_baud.Name = "cmb_spl_baud";
            this.cmb_spl_baud.Size = new System.Drawing.Size(100, 20);
            this.cmb_spl_baud.TabIndex = 3;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 35);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(59, 12);
            this.label8.TabIndex = 2;
            this.label8.Text = "SPL波特率";
            // 
            // tbpg_usb_download
            // 
            this.tbpg_usb_download.Controls.Add(this.txb_device_vid);
            this.tbpg_usb_download.Controls.Add(this.label7);
            this.tbpg_usb_download.Controls.Add(this.txb_device_pid);
            this.tbpg_usb_download.Controls.Add(this.label6);
            this.tbpg_usb_download.Location = new System.Drawing.Point(4, 22);
            this.tbpg_usb_download.Name = "tbpg_usb_download";
            this.tbpg_usb_download.Padding = new System.Windows.Forms.Padding(3);
            this.tbpg_usb_download.Size = new System.Drawing.Size(432, 202);
            this.tbpg_usb_download.TabIndex = 2;
            this.tbpg_usb_download.Text = "USB下载";
            this.tbpg_usb_download.UseVisualStyleBackColor = true;
            // 
            // txb_device_vid
            // 
            this.txb_device_vid.Location = new System.Drawing.Point(59, 6);
            this.txb_device_vid.MaxLength = 4;
            this.txb_device_vid.Name = "txb_device_vid";
            this.txb_device_vid.Size = new System.Drawing.Size(80, 21);
            this.txb_device_vid.TabIndex = 3;
            this.txb_device_vid.Text = "0000";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 9);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(47, 12);
            this.label7.TabIndex = 2;
            this.label7.Text = "设备VID";
            // 
            // txb_device_pid
            // 
            this.txb_device_pid.Location = new System.Drawing.Point(59, 33);
            this.txb_device_pid.MaxLength = 4;
            this.txb_device_pid.Name = "txb_device_pid";
            this.txb_device_pid.Size = new System.Drawing.Size(80, 21);
            this.txb_device_pid.TabIndex = 1;
            this.txb_device_pid.Text = "0000";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 36);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(47, 12);
            this.label6.TabIndex = 0;
            this.label6.Text = "设备PID";
            // 
            // tbpg_other
            // 
            this.tbpg_other.Controls.Add(this.chb_use_ram_boot);
            this.tbpg_other.Controls.Add(this.gbx_ram_boot);
            this.tbpg_other.Location = new System.Drawing.Point(4, 22);
            this.tbpg_other.Name = "tbpg_other";
            this.tbpg_other.Padding = new System.Windows.Forms.Padding(3);
            this.tbpg_other.Size = new System.Drawing.Size(432, 202);
            this.tbpg_other.TabIndex = 3;
            this.tbpg_other.Text = "其他";
            this.tbpg_other.UseVisualStyleBackColor = true;
            // 
            // chb_use_ram_boot
            // 
            this.chb_use_ram_boot.AutoSize = true;
            this.chb_use_ram_boot.Location = new System.Drawing.Point(6, 6);
            this.chb_use_ram_boot.Name = "chb_use_ram_boot";
            this.chb_use_ram_boot.Size = new System.Drawing.Size(90, 16);
            this.chb_use_ram_boot.TabIndex = 6;
            this.chb_use_ram_boot.Text = "运行RAM程序";
            this.chb_use_ram_boot.UseVisualStyleBackColor = true;
            // 
            // gbx_ram_boot
            // 
            this.gbx_ram_boot.Controls.Add(this.btn_select_ram_boot);
            this.gbx_ram_boot.Controls.Add(this.chb_ram_boot_auto_run);
            this.gbx_ram_boot.Controls.Add(this.txb_ram_boot_file);
            this.gbx_ram_boot.Controls.Add(this.label5);
            this.gbx_ram_boot.Controls.Add(this.txb_ram_boot_entry_addr);
            this.gbx_ram_boot.Controls.Add(this.label4);
            this.gbx_ram_boot.Controls.Add(this.txb_ram_boot_load_addr);
            this.gbx_ram_boot.Controls.Add(this.label3);
            this.gbx_ram_boot.Location = new System.Drawing.Point(6, 28);
            this.gbx_ram_boot.Name = "gbx_ram_boot";
            this.gbx_ram_boot.Size = new System.Drawing.Size(420, 123);
            this.gbx_ram_boot.TabIndex = 5;
            this.gbx_ram_boot.TabStop = false;
            this.gbx_ram_boot.Text = "RAM程序信息";
            // 
            // btn_select_ram_boot
            // 
            this.btn_select_ram_boot.Location = new System.Drawing.Point(354, 18);
            this.btn_select_ram_boot.Name = "btn_select_ram_boot";
            this.btn_select_ram_boot.Size = new System.Drawing.Size(60, 23);
            this.btn_select_ram_boot.TabIndex = 7;
            this.btn_select_ram_boot.Text = "选择";
            this.btn_select_ram_boot.UseVisualStyleBackColor = true;
            this.btn_select_ram_boot.Click += new System.EventHandler(this.btn_select_ram_boot_Click);
            // 
            // chb_ram_boot_auto_run
            // 
            this.chb_ram_boot_auto_run.AutoSize = true;
            this.chb_ram_boot_auto_run.Location = new System.Drawing.Point(65, 101);
            this.chb_ram_boot_auto_run.Name = "chb_ram_boot_auto_run";
            this.chb_ram_boot_auto_run.Size = new System.Drawing.Size(84, 16);
            this.chb_ram_boot_auto_run.TabIndex = 6;
            this.chb_ram_boot_auto_run.Text = "下载后运行";
            this.chb_ram_boot_auto_run.UseVisualStyleBackColor = true;
            // 
            // txb_ram_boot_file
            // 
            this.txb_ram_boot_file.Location = new System.Drawing.Point(65, 20);
            this.txb_ram_boot_file.Name = "txb_ram_boot_file";
            this.txb_ram_boot_file.Size = new System.Drawing.Size(283, 21);
            this.txb_ram_boot_file.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 4;
            this.label5.Text = "文件名称";
            // 
            // txb_ram_boot_entry_addr
            // 
            this.txb_ram_boot_entry_addr.Location = new System.Drawing.Point(65, 74);
            this.txb_ram_boot_entry_addr.MaxLength = 8;
            this.txb_ram_boot_entry_addr.Name = "txb_ram_boot_entry_addr";
            this.txb_ram_boot_entry_addr.Size = new System.Drawing.Size(80, 21);
            this.txb_ram_boot_entry_addr.TabIndex = 3;
            this.txb_ram_boot_entry_addr.Text = "00000000";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 77);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 2;
            this.label4.Text = "执行入口";
            // 
            // txb_ram_boot_load_addr
            // 
            this.txb_ram_boot_load_addr.Location = new System.Drawing.Point(65, 47);
            this.txb_ram_boot_load_addr.MaxLength = 8;
            this.txb_ram_boot_load_addr.Name = "txb_ram_boot_load_addr";
            this.txb_ram_boot_load_addr.Size = new System.Drawing.Size(80, 21);
            this.txb_ram_boot_load_addr.TabIndex = 1;
            this.txb_ram_boot_load_addr.Text = "00000000";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 50);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "载入地址";
            // 
            // btn_box_ok
            // 
            this.btn_box_ok.Location = new System.Drawing.Point(154, 246);
            this.btn_box_ok.Name = "btn_box_ok";
            this.btn_box_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_box_ok.TabIndex = 3;
            this.btn_box_ok.Text = "确定";
            this.btn_box_ok.UseVisualStyleBackColor = true;
            this.btn_box_ok.Click += new System.EventHandler(this.btn_box_ok_Click);
            // 
            // btn_box_cancel
            // 
            this.btn_box_cancel.Location = new System.Drawing.Point(235, 246);
            this.btn_box_cancel.Name = "btn_box_cancel";
            this.btn_box_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_box_cancel.TabIndex = 4;
            this.btn_box_cancel.Text = "取消";
            this.btn_box_cancel.UseVisualStyleBackColor = true;
            this.btn_box_cancel.Click += new System.EventHandler(this.btn_box_cancel_Click);
            // 
            // download_config
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 281);
            this.Controls.Add(this.btn_box_cancel);
            this.Controls.Add(this.btn_box_ok);
            this.Controls.Add(this.tbctl_download_config);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "download_config";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "下载配置";
            this.Load += new System.EventHandler(this.download_config_Load);
            this.tbctl_download_config.ResumeLayout(false);
            this.tbpg_generate.ResumeLayout(false);
            this.tbpg_generate.PerformLayout();
            this.tbpg_uart_download.ResumeLayout(false);
            this.tbpg_uart_download.PerformLayout();
            this.tbpg_usb_download.ResumeLayout(false);
            this.tbpg_usb_download.PerformLayout();
            this.tbpg_other.ResumeLayout(false);
            this.tbpg_other.PerformLayout();
            this.gbx_ram_boot.ResumeLayout(false);
            this.gbx_ram_boot.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cmb_data_slice;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmb_port_baud;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabControl tbctl_download_config;
        private System.Windows.Forms.TabPage tbpg_generate;
        private System.Windows.Forms.TabPage tbpg_uart_download;
        private System.Windows.Forms.TabPage tbpg_usb_download;
        private System.Windows.Forms.TextBox txb_device_vid;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txb_device_pid;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TabPage tbpg_other;
        private System.Windows.Forms.CheckBox chb_use_ram_boot;
        private System.Windows.Forms.GroupBox gbx_ram_boot;
        private System.Windows.Forms.Button btn_select_ram_boot;
        private System.Windows.Forms.CheckBox chb_ram_boot_auto_run;
        private System.Windows.Forms.TextBox txb_ram_boot_file;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txb_ram_boot_entry_addr;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txb_ram_boot_load_addr;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btn_box_ok;
        private System.Windows.Forms.Button btn_box_cancel;
        private System.Windows.Forms.ComboBox cmb_spl_baud;
        private System.Windows.Forms.Label label8;
    }
}
