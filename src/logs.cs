/*
 * Appends timestamped text to one log file, shared by every logs instance through a static writer.
 * start opens the file, write adds entries only while it is open, and stop closes it so that start
 * can open a file again.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace spv40_odt
{
    public class logs
    {
        static StreamWriter log_sw = null;

        /// <summary>
        /// Opens the file in append mode. A call made while a file is open returns 0 and ignores
        /// file_name. On failure it shows the error and returns -1, and later writes do nothing.
        /// </summary>
        public int start(string file_name)
        {
            if (log_sw != null)
            {
                return 0;
            }
            else
            {
                try
                {
                    log_sw = new StreamWriter(file_name, true);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "开启日志失败");
                    return -1;
                }
                return 0;
            }
        }
        public void write(string log_str)
        {
            if (log_sw == null)
            {
                return;
            }
            else
            {
                lock (log_sw)
                {
                    try
                    {
                        // Only the timestamp prefix is added, with no line break, so callers
                        // supply their own newline.
                        log_sw.Write("[" + DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + "]:");
                        log_sw.Write(log_str);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("log write failed:" + e.Message);
                    }
                }
            }
        }

        public void stop()
        {
            if (log_sw == null)
            {
                return;
            }
            else
            {
                lock (log_sw)
                {
                    log_sw.Flush();
                    log_sw.Close();
                }
                log_sw = null;
            }
        }
    }
}
