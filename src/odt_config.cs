/*
 * Holds the tool's user settings with their defaults: transport choice, data slice size, serial
 * baud rates, USB vid/pid, RAM boot file and addresses, and the read-back range and file. It is
 * marked Serializable, so the whole object can be stored and restored.
 */
using System;

namespace spv40_odt
{
    [Serializable]
    public class odt_config
    {
        public bool update_cpu_only = true;

        public string[] file_name_history = new string[10];

        // Comm type:
        public bool is_serial_update = true;

        public int data_slice = 1024;

        // Serial:
        public int serial_baud_rate = 115200;
        public int spl_baud_rate = 3000000;

        // USB
        public UInt16 device_vid = 0;
        public UInt16 device_pid = 0;

        // ram_boot:
        public bool use_ram_boot = false;
        public string ram_boot_file = String.Empty;
        public UInt32 ram_boot_load_addr = 0;
        public UInt32 ram_boot_entry_addr = 0;
        public bool ram_boot_auto_run = false;

        // read_back:
        public UInt32 read_addr = 0;
        public int read_length = 0;
        public string read_data_file = String.Empty;

        public odt_config()
        {
            read_addr = 0x48000000;
            // Fills every history slot with an empty string, so a new instance holds no null
            // entries.
            for(int i=0; i<file_name_history.Length; i++)
            {
                file_name_history[i] = String.Empty;
            }
        }

    }
}
