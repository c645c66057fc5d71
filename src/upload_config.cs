/*
 * Edits the owner form's read settings. On load it shows the stored start address and length as
 * hex, plus the save path; OK parses both hex fields and writes all three values back. A parse
 * error shows a message and keeps the dialog open with nothing saved.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
namespace spv40_odt
{
  public partial class upload_config : Form
  {
    public upload_config()
    {
      InitializeComponent();
    }

    private void upload_config_Load(object sender, EventArgs e)
    {
      // The dialog must be shown with a main_form as Owner, or the cast yields null and the next
      // line throws.
      main_form tmp_form = Owner as main_form;
      // X8 pads to eight uppercase hex digits, matching the boxes' MaxLength of 8.
      txb_read_start_addr.Text = tmp_form.odt_config.read_addr.ToString("X8");
      txb_read_length.Text = tmp_form.odt_config.read_length.ToString("X8");
      txb_save_file.Text = tmp_form.odt_config.read_data_file;
    }

    private void btn_select_Click(object sender, EventArgs e)
    {
      SaveFileDialog st = new SaveFileDialog();
      if (st.ShowDialog(this) == DialogResult.OK)
      {
        txb_save_file.Text = st.FileName;
      }
      st.Dispose();
    }

    private void btn_box_ok_Click(object sender, EventArgs e)
    {
      UInt32 read_start_addr = 0;

      if (!UInt32.TryParse(txb_read_start_addr.Text, NumberStyles.HexNumber,null,out read_start_addr))
      {
        MessageBox.Show("起始地址格式错误！", "tips");
        return;
      }

      int read_length = 0;

      // The length is read as a signed hex Int32, so "FFFFFFFF" parses as -1.
      if (!Int32.TryParse(txb_read_length.Text, NumberStyles.HexNumber, null, out read_length))
      {
        MessageBox.Show("数据长度格式错误！", "tips");
        return;
      }

      main_form tmp_form = Owner as main_form;
      tmp_form.odt_config.read_addr = read_start_addr;
      tmp_form.odt_config.read_length = read_length;
      tmp_form.odt_config.read_data_file = txb_save_file.Text;

      // Setting DialogResult closes the modal dialog and returns OK to its caller.
      this.DialogResult = DialogResult.OK;
    }

    /*取消*/
    private void btn_box_cancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }
  }
}
