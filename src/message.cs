/*
 * Frames and parses the link's packets. Each packet is a 14-byte little-endian header (magic,
 * command, sequence, flag, body length, header CRC), followed by the body bytes and a 4-byte body
 * CRC only when the length is nonzero. A sender fills a message with msg_create and serializes it
 * with msg_to_array. A receiver feeds bytes one at a time to msg_recv_handler, a state machine
 * whose msg_step and msg_field_offset persist across calls, and reads msg_head and msg_body once
 * it returns true. msg_recv_init clears that state so a reused instance starts looking for a new
 * frame. Both checksums come from crc32.crc_calcu, the header one over its first 10 bytes only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace spv40_odt
{
    class message
    {
        /// <summary>
        /// Header fields in wire order; msg_head_to_array lays them out low byte first, 14 bytes in
        /// all.
        /// </summary>
        public class msg_head_type
        {
            public uint magic = 0;
            public ushort cmd = 0;
            public byte seq = 0;
            public byte flag = 0;
            public ushort length = 0;
            public uint crc = 0;
        }

        /// <summary>
        /// Body bytes and their CRC; content starts as an empty array and is replaced, not resized,
        /// when a body is created or received.
        /// </summary>
        public class msg_body_type
        {
            public byte[] content = new Byte[0];
            public uint crc = 0;
        }

        #region Const
        /// <summary>
        /// The first four header bytes on the wire, sent low byte first; the receiver matches them
        /// one byte at a time to find where a frame starts.
        /// </summary>
        public const UInt32 msg_magic = 0x58585542;

        /// <summary>
        /// A command type is ORed with a command code: a handshake request is 0x10 | 0x100 = 0x110
        /// and its response 0x10 | 0x200 = 0x210, which odt_api checks for.
        /// </summary>
        public const UInt16 msg_cmd_type_req = 0x100;
        public const UInt16 msg_cmd_type_rsp = 0x200;
        public const UInt16 msg_cmd_type_ntf = 0x300;

        public const UInt16 MSG_CMD_HANDSHAKE = 0x10;
        public const UInt16 MSG_CMD_SET_FLASH_WRITE_AREA = 0x20;
        public const UInt16 MSG_CMD_WRITE_FLASH_DATA = 0x21;
        public const UInt16 MSG_CMD_SET_FLASH_READ_AREA = 0x22;
        public const UInt16 MSG_CMD_READ_FLASH_DATA = 0x23;
        public const UInt16 MSG_CMD_END_AND_REBOOT = 0x24;
        public const UInt16 MSG_CMD_READ_FLASH_ID = 0x25;
        public const UInt16 MSG_CMD_READ_FLASH_SR = 0x26;
        public const UInt16 MSG_CMD_WRITE_FLASH_SR = 0x27;
        public const UInt16 MSG_CMD_SET_RAM_WRITE_AREA = 0x28;
        public const UInt16 MSG_CMD_WRITE_RAM_DATA = 0x29;
        public const UInt16 MSG_CMD_SET_RAM_READ_AREA = 0x2A;
        public const UInt16 MSG_CMD_READ_RAM_DATA = 0x2B;
        public const UInt16 MSG_CMD_RAM_JUMP = 0x2C;
        public const UInt16 MSG_CMD_SWITCH_FLASH = 0x2F;
        #endregion

        public msg_head_type msg_head;
        public msg_body_type msg_body;
        public message()
        {
            msg_head = new msg_head_type();
            msg_body = new msg_body_type();
        }

        /// <summary>
        /// Fills the header, computes its CRC, and copies the content and computes the body CRC
        /// only for non-empty content. With empty content the body keeps its previous values and
        /// msg_to_array sends the header alone. The length field is 16 bits, so content must stay
        /// within 65535 bytes.
        /// </summary>
        public void msg_create(UInt16 cmd, Byte seq, Byte flag, Byte[] content)
        {
            msg_head.magic = msg_magic;
            msg_head.cmd = cmd;
            msg_head.seq = seq;
            msg_head.flag = flag;
            msg_head.length = (UInt16)content.Length;

            // Take(10) stops before the 4 crc bytes, so whatever value the crc field still holds
            // is not fed into its own checksum.
            msg_head.crc = crc32.crc_calcu(msg_head_to_array().Take(10).ToArray());

            if (msg_head.length != 0)
            {
                msg_body.content = new Byte[msg_head.length];
                content.CopyTo(msg_body.content, 0);
                msg_body.crc = crc32.crc_calcu(msg_body.content);
            }
        }

        /// <summary>
        /// Explicit shifts give little-endian output whatever the host byte order; for example cmd
        /// 0x0110 is emitted as 10 01.
        /// </summary>
        public byte[] msg_head_to_array()
        {
            List<Byte> values = new List<Byte>();
            values.Add((Byte)(msg_head.magic));
            values.Add((Byte)(msg_head.magic >> 8));
            values.Add((Byte)(msg_head.magic >> 16));
            values.Add((Byte)(msg_head.magic >> 24));
            values.Add((Byte)(msg_head.cmd));
            values.Add((Byte)(msg_head.cmd >> 8));
            values.Add(msg_head.seq);
            values.Add(msg_head.flag);
            values.Add((Byte)(msg_head.length));
            values.Add((Byte)(msg_head.length >> 8));
            values.Add((Byte)(msg_head.crc));
            values.Add((Byte)(msg_head.crc >> 8));
            values.Add((Byte)(msg_head.crc >> 16));
            values.Add((Byte)(msg_head.crc >> 24));

            return values.ToArray();
        }

        /// <summary>
        /// Content followed by its CRC, low byte first, so a 4-byte content serializes to 8 bytes.
        /// </summary>
        public byte[] msg_body_to_array()
        {
            List<Byte> values = new List<Byte>();

            values.AddRange(msg_body.content);
            values.Add((Byte)(msg_body.crc));
            values.Add((Byte)(msg_body.crc >> 8));
            values.Add((Byte)(msg_body.crc >> 16));
            values.Add((Byte)(msg_body.crc >> 24));

            return values.ToArray();
        }

        /// <summary>
        /// Header alone when length is 0, otherwise header plus body: a 4-byte content gives 14 + 4
        /// + 4 = 22 bytes.
        /// </summary>
        public byte[] msg_to_array()
        {
            List<Byte> values = new List<Byte>();

            values.AddRange(msg_head_to_array());
            if (msg_head.length != 0)
            {
                values.AddRange(msg_body_to_array());
            }

            return values.ToArray();
        }


        /// <summary>
        /// Parser states in wire order. msg_field_offset counts the bytes already taken within the
        /// multi-byte field of the current state and is reset to 0 whenever a field completes.
        /// </summary>
        private const int msg_step_magic = 0;
        private const int msg_step_cmd = 1;
        private const int msg_step_seq = 2;
        private const int msg_step_flag = 3;
        private const int msg_step_length = 4;
        private const int msg_step_head_crc = 5;
        private const int msg_step_content = 6;
        private const int msg_step_body_crc = 7;
        int msg_step = msg_step_magic;
        int msg_field_offset = 0;
        /// <summary>
        /// Drops any partially parsed frame, so the next byte is tested as the first magic byte.
        /// </summary>
        public void msg_recv_init()
        {
            msg_step = msg_step_magic;
            msg_field_offset = 0;
        }

        //store data if return true;
        public bool msg_recv_handler(byte value)
        {
            // Returns true only when a whole frame with valid CRCs has been taken; msg_head and
            // msg_body then hold it until the next full magic match clears the header. When again
            // is set, the switch runs again on the same byte after a reset, so a byte that broke a
            // match can itself start a new frame.
            bool again = false;
            bool recved = false;

            do
            {
                switch (msg_step)
                {
                    case msg_step_magic:
                        {
                            UInt32 magic = msg_magic;
                            // At the first magic byte a mismatch simply discards the byte, because
                            // it cannot start a frame and needs no retry.
                            if (msg_field_offset == 0)
                            {
                                if (value == (byte)(magic >> (msg_field_offset * 8)))
                                {
                                    msg_field_offset++;
                                }
                                again = false;
                            }
                            else if (msg_field_offset == 1)
                            {
                                // A mismatch at a later magic byte resets and re-examines this
                                // byte as offset 0. For example, if the first magic byte arrives
                                // twice in a row, the second copy fails here, is retried as the
                                // first byte, and the frame is still found.
                                if (value == (byte)(magic >> (msg_field_offset * 8)))
                                {
                                    msg_field_offset++;
                                }
                                else
                                {
                                    again = true;
                                    msg_field_offset = 0;
                                }
                            }
                            else if (msg_field_offset == 2)
                            {
                                if (value == (byte)(magic >> (msg_field_offset * 8)))
                                {
                                    msg_field_offset++;
                                }
                                else
                                {
                                    again = true;
                                    msg_field_offset = 0;
                                }
                            }
                            else if (msg_field_offset == 3)
                            {
                                if (value == (byte)(magic >> (msg_field_offset * 8)))
                                {
                                    // The full magic has been seen. The header fields and body crc
                                    // are cleared so that the |= accumulations in later states
                                    // start from zero.
                                    msg_field_offset = 0;
                                    msg_head.magic = magic;
                                    msg_head.cmd = 0;
                                    msg_head.seq = 0;
                                    msg_head.flag = 0;
                                    msg_head.length = 0;
                                    msg_head.crc = 0;
                                    msg_body.crc = 0;
                                    msg_step = msg_step_cmd;
                                }
                                else
                                {
                                    again = true;
                                    msg_field_offset = 0;
                                }
                            }
                        }
                        break;
                    case msg_step_cmd:
                        {
                            if (msg_field_offset == 0)
                            {
                                // cmd arrives low byte first; the next byte is ORed into the high
                                // half.
                                msg_head.cmd = value;
                                msg_field_offset++;
                            }
                            else if (msg_field_offset == 1)
                            {
                                msg_head.cmd |= (UInt16)(value << 8);
                                msg_field_offset = 0;
                                msg_step = msg_step_seq;
                            }
                        }
                        break;
                    case msg_step_seq:
                        {
                            msg_head.seq = value;
                            msg_step = msg_step_flag;
                        }
                        break;
                    case msg_step_flag:
                        {
                            msg_head.flag = value;
                            msg_step = msg_step_length;
                        }
                        break;
                    case msg_step_length:
                        {
                            if (msg_field_offset == 0)
                            {
                                msg_head.length = value;
                                msg_field_offset++;
                            }
                            else if (msg_field_offset == 1)
                            {
                                msg_head.length |= (UInt16)(value << 8);
                                msg_field_offset = 0;
                                msg_step = msg_step_head_crc;
                            }
                        }
                        break;
                    case msg_step_head_crc:
                        {
                            // Accumulates the received crc low byte first. After the fourth byte
                            // the header is reserialized and its first 10 bytes are checked
                            // against it.
                            msg_head.crc |= (UInt32)(value << (msg_field_offset * 8));
                            msg_field_offset++;
                            if (msg_field_offset >= 4)
                            {
                                msg_field_offset = 0;

                                byte[] head_bytes = msg_head_to_array();
                                UInt32 crc_check = crc32.crc_calcu(head_bytes.Take(10).ToArray());
                                // On a match, the frame either ends here or moves on to its body.
                                // On a mismatch the frame is dropped and, because again is set,
                                // this last crc byte is retried as a possible magic byte.
                                if (crc_check == msg_head.crc)
                                {
                                    // Length 0 means neither body nor body CRC follows, so the
                                    // frame is already complete.
                                    if (msg_head.length == 0)
                                    {
                                        recved = true;
                                        msg_step = msg_step_magic;
                                    }
                                    else
                                    {
                                        // A fresh array sized from the header; indices stay inside
                                        // it because the content step ends exactly at length.
                                        msg_body.content = new byte[msg_head.length];
                                        msg_step = msg_step_content;
                                    }
                                }
                                else
                                {
                                    again = true;
                                    msg_step = msg_step_magic;
                                }
                            }
                        }
                        break;
                    case msg_step_content:
                        {
                            msg_body.content[msg_field_offset++] = value;
                            if (msg_field_offset >= msg_head.length)
                            {
                                msg_field_offset = 0;
                                msg_step = msg_step_body_crc;
                            }
                        }
                        break;
                    case msg_step_body_crc:
                        {
                            // Body CRC bytes arrive low byte first. After the fourth, the frame is
                            // either accepted or dropped, and the parser returns to the magic step
                            // in both cases.
                            msg_body.crc |= (UInt32)(value << (msg_field_offset * 8));
                            msg_field_offset++;
                            if (msg_field_offset >= 4)
                            {
                                msg_field_offset = 0;

                                UInt32 crc_check = crc32.crc_calcu(msg_body.content);
                                if (crc_check == msg_body.crc)
                                {
                                    recved = true;
                                }
                                else
                                {
                                    // A failed body CRC drops the frame and retries the current
                                    // byte as a possible magic start.
                                    again = true;
                                }
                                msg_step = msg_step_magic;
                            }
                        }
                        break;
                    default:
                        // An unknown state falls back to magic matching without retrying the byte.
                        msg_step = msg_step_magic;
                        again = false;
                        break;
                }
            } while (again);

            return recved;
        }

    }
}
