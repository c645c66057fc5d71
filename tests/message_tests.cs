/*
 * Checks that message frames built with msg_create and msg_to_array are parsed back one byte at a
 * time by msg_recv_handler, which must skip noise, drop frames with bad check values and recover
 * for the next frame, and checks crc32 against its standard value. The assembly attribute turns
 * off xUnit parallel runs for every test class here, which the form tests rely on, since they
 * change the current directory and share one stub board.
 */
using System.Linq;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace spv40_odt.Tests
{
    public class message_tests
    {
        static byte[] frame(ushort cmd, byte seq, byte flag, byte[] content)
        {
            var msg = new message();
            // Builds and serializes the frame in one step.
            msg.msg_create(cmd, seq, flag, content);
            return msg.msg_to_array();
        }

        /// <summary>Feeds the bytes one by one and returns how many whole frames were received.</summary>
        static int feed(message msg, byte[] bytes)
        {
            // Counts the bytes for which the handler reported a completed frame.
            return bytes.Count(b => msg.msg_recv_handler(b));
        }

        [Fact]
        public void frame_after_noise_is_received_whole()
        {
            byte[] content = { 1, 2, 3, 4, 5 };
            // Bytes ahead of the frame that the parser must skip.
            byte[] noise = { 0x80, 0x42, 0x55, 0x58, 0x00 };
            var msg = new message();

            Assert.Equal(1, feed(msg, noise.Concat(frame(0x0123, 7, 1, content)).ToArray()));
            Assert.Equal(0x0123, msg.msg_head.cmd);
            Assert.Equal(7, msg.msg_head.seq);
            Assert.Equal(1, msg.msg_head.flag);
            Assert.Equal(content, msg.msg_body.content);
        }

        [Fact]
        public void header_only_frame_completes_at_its_last_header_byte()
        {
            byte[] bytes = frame(0x0110, 0, 0, new byte[0]);
            var msg = new message();

            // With empty content the frame is 14 bytes, so no byte comes after the header.
            Assert.Equal(14, bytes.Length);
            Assert.Equal(0, feed(msg, bytes.Take(13).ToArray()));
            Assert.True(msg.msg_recv_handler(bytes[13]));
            Assert.Equal(0x0110, msg.msg_head.cmd);
        }

        [Fact]
        public void bad_check_values_are_refused_and_the_next_frame_is_received()
        {
            byte[] good = frame(0x0221, 1, 0, new byte[] { 0 });
            byte[] bad_head = frame(0x0221, 2, 0, new byte[] { 9 });
            // Byte 10 lies inside the 14-byte header.
            bad_head[10] ^= 0xFF;
            byte[] bad_body = frame(0x0221, 3, 0, new byte[] { 9 });
            // The last byte belongs to the body.
            bad_body[bad_body.Length - 1] ^= 0xFF;
            var msg = new message();

            Assert.Equal(0, feed(msg, bad_head));
            Assert.Equal(1, feed(msg, good));
            Assert.Equal(0, feed(msg, bad_body));
            Assert.Equal(1, feed(msg, good));
            // The bad frames carry seq 2 and 3, so seq 1 shows the last accepted frame is the good
            // one.
            Assert.Equal(1, msg.msg_head.seq);
        }

        [Fact]
        public void crc32_is_the_standard_check_value()
        {
            // 0xCBF43926 is the standard CRC-32 check value for "123456789".
            Assert.Equal(0xCBF43926u, crc32.crc_calcu(Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
