namespace spv40_odt
{
  partial class app_info_edit
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this.txb_build_date = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.txb_build_time = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.txb_bin_files = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.txb_user_flag = new System.Windows.Forms.TextBox();
      this.btn_box_ok = new System.Windows.Forms.Button();
      this.btn_box_cancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 15);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(53, 12);
      this.label1.TabIndex = 0;
      this.label1.Text = "编译日期";
      // 
      // txb_build_date
      // 
      this.txb_build_date.Location = new System.Drawing.Point(71, 12);
      this.txb_build_date.Name = "txb_build_date";
      this.txb_build_date.ReadOnly = true;
      this.txb_build_date.Size = new System.Drawing.Size(100, 21);
      this.txb_build_date.TabIndex = 1;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(177, 15);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(53, 12);
      this.label2.TabIndex = 2;
      this.label2.Text = "编译时间";
      // 
      // txb_build_time
      // 
      this.txb_build_time.Location = new System.Drawing.Point(236, 12);
      this.txb_build_time.Name = "txb_build_time";
      this.txb_build_time.ReadOnly = true;
      this.txb_build_time.Size = new System.Drawing.Size(100, 21);
      this.txb_build_time.TabIndex = 3;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(12, 42);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(53, 12);
      this.label3.TabIndex = 4;
      this.label3.Text = "文件列表";
      // 
      // txb_bin_files
      // 
      this.txb_bin_files.Location = new System.Drawing.Point(71, 39);
      this.txb_bin_files.Multiline = true;
      this.txb_bin_files.Name = "txb_bin_files";
      this.txb_bin_files.ReadOnly = true;
      this.txb_bin_files.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txb_bin_files.Size = new System.Drawing.Size(265, 80);
      this.txb_bin_files.TabIndex = 5;
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(12, 128);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(53, 12);
      this.label4.TabIndex = 6;
      this.label4.Text = "用户标志";
      // 
      // txb_user_flag
      // 
      this.txb_user_flag.Location = new System.Drawing.Point(71, 125);
      this.txb_user_flag.MaxLength = 2;
      this.txb_user_flag.Name = "txb_user_flag";
      this.txb_user_flag.Size = new System.Drawing.Size(40, 21);
      this.txb_user_flag.TabIndex = 7;
      // 
      // btn_box_ok
      // 
      this.btn_box_ok.Location = new System.Drawing.Point(98, 152);
      this.btn_box_ok.Name = "btn_box_ok";
      this.btn_box_ok.Size = new System.Drawing.Size(75, 23);
      this.btn_box_ok.TabIndex = 8;
      this.btn_box_ok.Text = "确定";
      this.btn_box_ok.UseVisualStyleBackColor = true;
      this.btn_box_ok.Click += new System.EventHandler(this.btn_box_ok_Click);
      // 
      // btn_box_cancel
      // 
      this.btn_box_cancel.Location = new System.Drawing.Point(179, 152);
      this.btn_box_cancel.Name = "btn_box_cancel";
      this.btn_box_cancel.Size = new System.Drawing.Size(75, 23);
      this.btn_box_cancel.TabIndex = 9;
      this.btn_box_cancel.Text = "取消";
      this.btn_box_cancel.UseVisualStyleBackColor = true;
      this.btn_box_cancel.Click += new System.EventHandler(this.btn_box_cancel_Click);
      // 
      // app_info_edit
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(352, 181);
      this.Controls.Add(this.btn_box_cancel);
      this.Controls.Add(this.btn_box_ok);
      this.Controls.Add(this.txb_user_flag);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.txb_bin_files);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.txb_build_time);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.txb_build_date);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "app_info_edit";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "应用信息编辑";
      this.Load += new System.EventHandler(this.app_info_edit_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox txb_build_date;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox txb_build_time;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox txb_bin_files;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox txb_user_flag;
    private System.Windows.Forms.Button btn_box_ok;
    private System.Windows.Forms.Button btn_box_cancel;
  }
}
