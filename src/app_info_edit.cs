/*
 * Decodes the app image named by bin_file_name when the form loads, fills read-only boxes with its
 * build date, build time and file table, and lets the user change only the low byte of user_flag.
 * The spv_app decoded in the Load handler is kept in the field app, so the OK handler can take the
 * upper 24 bits from it when it writes the flag back into the file. bin_file_name must be set
 * before the form is shown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
namespace spv40_odt
{
  public partial class app_info_edit : Form
  {
    /// <summary>
    /// Must be set before Show or ShowDialog; the Load handler decodes this path and the OK handler
    /// writes into it.
    /// </summary>
    public string bin_file_name;

    private spv_app app = new spv_app();

    public app_info_edit()
    {
      InitializeComponent();
    }

    private void app_info_edit_Load(object sender, EventArgs e)
    {
      // A nonzero result means the file was not recognized; the boxes stay empty.
      if (app.try_decode(bin_file_name) != 0)
      {
        MessageBox.Show("无法识别的APP文件！", "tips");
        this.DialogResult = DialogResult.Cancel;
        return;
      }
      txb_build_date.Text = app.build_date;
      txb_build_time.Text = app.build_time;
      string[] lines = new string[app.num_of_bin_files];
      for (int i = 0; i < app.num_of_bin_files; i++)
      {
        // Each line has the name, the address as 8 uppercase hex digits and the size in decimal,
        // e.g. "CPU  48001000  3000".
        lines[i] = string.Format("{0}  {1:X8}  {2}", app.bin_files[i].name, app.bin_files[i].addr, app.bin_files[i].size);
      }
      txb_bin_files.Lines = lines;
      // Only the low byte is editable; the upper three bytes are the tag try_decode checks.
      txb_user_flag.Text = (app.user_flag & 0xFF).ToString("X2");
    }

    private void btn_box_ok_Click(object sender, EventArgs e)
    {
      byte user_flag_low = 0;

      // Empty or non-hex text shows a message and leaves both the file and DialogResult untouched.
      if (!Byte.TryParse(txb_user_flag.Text, NumberStyles.HexNumber, null, out user_flag_low))
      {
        MessageBox.Show("用户标志格式错误！", "tips");
        return;
      }

      // Example: a stored flag of 0x4F414D10 with "A5" entered gives 0x4F414DA5.
      uint user_flag = (app.user_flag & 0xFFFFFF00) | user_flag_low;
      try
      {
        // Only the 4 bytes of user_flag at 0xC are rewritten, little-endian.
        using (FileStream fs = new FileStream(bin_file_name, FileMode.Open, FileAccess.Write))
        {
          fs.Seek(0xC, SeekOrigin.Begin);
          fs.Write(BitConverter.GetBytes(user_flag), 0, 4);
        }
      }
      catch (Exception ex)
      {
        // Any open or write error is shown and the dialog stays open with no result set.
        MessageBox.Show(ex.Message, "tips");
        return;
      }

      // Reached only after the write succeeded.
      this.DialogResult = DialogResult.OK;
    }

    /*取消*/
    private void btn_box_cancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }
  }
}
