/*
 * Record for one decoded image entry and its sliced data bytes.
 */
namespace spv40_odt
{
    class bin_file
    {
        public string name;
        public uint addr;
        public uint size;
        public uint check_sum;

        public byte[] data;
    }
}
