namespace spv40_odt
{
  partial class upload_config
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
      this.txb_read_start_addr = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.txb_read_length = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.txb_save_file = new System.Windows.Forms.TextBox();
      this.btn_select = new System.Windows.Forms.Button();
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
      this.label1.Text = "起始地址";
      // 
      // txb_read_start_addr
      // 
      this.txb_read_start_addr.Location = new System.Drawing.Point(71, 12);
      this.txb_read_start_addr.MaxLength = 8;
      this.txb_read_start_addr.Name = "txb_read_start_addr";
      this.txb_read_start_addr.Size = new System.Drawing.Size(80, 21);
      this.txb_read_start_addr.TabIndex = 1;
      this.txb_read_start_addr.Text = "48000000";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(157, 15);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(53, 12);
      this.label2.TabIndex = 2;
      this.label2.Text = "数据长度";
      // 
      // txb_read_length
      // 
      this.txb_read_length.Location = new System.Drawing.Point(216, 12);
      this.txb_read_length.MaxLength = 8;
      this.txb_read_length.Name = "txb_read_length";
      this.txb_read_length.Size = new System.Drawing.Size(80, 21);
      this.txb_read_length.TabIndex = 3;
      this.txb_read_length.Text = "00000000";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(12, 42);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(53, 12);
      this.label3.TabIndex = 4;
      this.label3.Text = "数据文件";
      // 
      // txb_save_file
      // 
      this.txb_save_file.Location = new System.Drawing.Point(71, 39);
      this.txb_save_file.Name = "txb_save_file";
      this.txb_save_file.Size = new System.Drawing.Size(300, 21);
      this.txb_save_file.TabIndex = 5;
      // 
      // btn_select
      // 
      this.btn_select.Location = new System.Drawing.Point(377, 37);
      this.btn_select.Name = "btn_select";
      this.btn_select.Size = new System.Drawing.Size(75, 23);
      this.btn_select.TabIndex = 6;
      this.btn_select.Text = "选择";
      this.btn_select.UseVisualStyleBackColor = true;
      this.btn_select.Click += new System.EventHandler(this.btn_select_Click);
      // 
      // btn_box_ok
      // 
      this.btn_box_ok.Location = new System.Drawing.Point(154, 66);
      this.btn_box_ok.Name = "btn_box_ok";
      this.btn_box_ok.Size = new System.Drawing.Size(75, 23);
      this.btn_box_ok.TabIndex = 7;
      this.btn_box_ok.Text = "确定";
      this.btn_box_ok.UseVisualStyleBackColor = true;
      this.btn_box_ok.Click += new System.EventHandler(this.btn_box_ok_Click);
      // 
      // btn_box_cancel
      // 
      this.btn_box_cancel.Location = new System.Drawing.Point(235, 66);
      this.btn_box_cancel.Name = "btn_box_cancel";
      this.btn_box_cancel.Size = new System.Drawing.Size(75, 23);
      this.btn_box_cancel.TabIndex = 8;
      this.btn_box_cancel.Text = "取消";
      this.btn_box_cancel.UseVisualStyleBackColor = true;
      this.btn_box_cancel.Click += new System.EventHandler(this.btn_box_cancel_Click);
      // 
      // upload_config
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(464, 94);
      this.Controls.Add(this.btn_box_cancel);
      this.Controls.Add(this.btn_box_ok);
      this.Controls.Add(this.btn_select);
      this.Controls.Add(this.txb_save_file);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.txb_read_length);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.txb_read_start_addr);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "upload_config";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "读取设置";
      this.Load += new System.EventHandler(this.upload_config_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox txb_read_start_addr;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox txb_read_length;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox txb_save_file;
    private System.Windows.Forms.Button btn_select;
    private System.Windows.Forms.Button btn_box_ok;
    private System.Windows.Forms.Button btn_box_cancel;
  }
}
