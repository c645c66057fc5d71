/*
 * Runs request/response exchanges with the target over either a serial port or the spv40_hid USB
 * interface, chosen by is_serial_update. odt_init must supply the port, mode and log first,
 * because every command goes through odt_transmit. odt_transmit logs and sends the serialized
 * request, then feeds received bytes to the caller's message parser until a frame completes or the
 * timeout passes. Each odt_cmd_ method sends one request, a command code ORed with
 * msg_cmd_type_req, and accepts only a reply carrying the same code ORed with msg_cmd_type_rsp.
 * The methods return 0 on success and -1 on failure, with details written only to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace spv40_odt
{
    class odt_api
    {
        // 错误码
        private enum libusb_error
        {
            /// <summary>
            /// odt_transmit compares HID read results with LIBUSB_ERROR_TIMEOUT to tell an idle
            /// read from a real error.
            /// </summary>
            LIBUSB_SUCCESS = 0,
            LIBUSB_ERROR_IO = -1,
            LIBUSB_ERROR_INVALID_PARAM = -2,
            LIBUSB_ERROR_ACCESS = -3,
            LIBUSB_ERROR_NO_DEVICE = -4,
            LIBUSB_ERROR_NOT_FOUND = -5,
            LIBUSB_ERROR_BUSY = -6,
            LIBUSB_ERROR_TIMEOUT = -7,
            LIBUSB_ERROR_OVERFLOW = -8,
            LIBUSB_ERROR_PIPE = -9,
            LIBUSB_ERROR_INTERRUPTED = -10,
            LIBUSB_ERROR_NO_MEM = -11,
            LIBUSB_ERROR_NOT_SUPPORTED = -12,
            LIBUSB_ERROR_OTHER = -99
        }

        SerialPort update_serial;
        /// <summary>
        /// Selects the transport in odt_transmit and the flag sent in the handshake; it is public,
        /// so it can change after odt_init.
        /// </summary>
        public bool is_serial_update;
        private logs my_log;

        /// <summary>
        /// Stores the port, transport choice and log. odt_transmit writes to my_log on every call,
        /// so this must run before any command.
        /// </summary>
        public void odt_init(SerialPort serial, bool serial_update, logs log)
        {
            update_serial = serial;
            is_serial_update = serial_update;
            my_log = log;
        }

        /// <summary>
        /// Fixed HID packet size: outgoing frames are split and zero-padded to it, and each read
        /// asks for one packet.
        /// </summary>
        readonly int usb_pack_size = 512;

        /// <summary>
        /// Returns 0 when msg_recv holds a complete, CRC-checked frame. It returns -1 if a HID
        /// write fails, -2 on a HID read error other than timeout, -3 if no frame completes within
        /// timeout milliseconds, and -4 if an exception is thrown. The reply is not matched to the
        /// request here; callers check its cmd.
        /// </summary>
        int odt_transmit(message msg_send, ref message msg_recv, int timeout)
        {
            List<byte> log_bytes = new List<byte>();
            byte[] bytes = msg_send.msg_to_array();
            my_log.write("send:" + BitConverter.ToString(bytes).Replace("-", " ") + "\r\n");

            try
            {
                if (is_serial_update)
                {
                    // Stale input is discarded and the parser reset before writing, so bytes left
                    // from an earlier exchange cannot be taken as this reply.
                    update_serial.DiscardInBuffer();
                    msg_recv.msg_recv_init();
                    update_serial.Write(bytes, 0, bytes.Length);

                    while (update_serial.BytesToWrite > 0) ;
                }
                else
                {
                    // Splits the frame into 512-byte packets and zero-fills the tail of the last
                    // one. A 22-byte frame goes out as one packet with 490 zero bytes; 1200 bytes
                    // go as 512 + 512 + 176, with 336 zeros.
                    int len = bytes.Length;
                    int offset = 0;

                    byte[] pack_bytes = new byte[usb_pack_size];

                    int actual_len = 0;

                    while (len > 0)
                    {
                        int seg_len = len > usb_pack_size ? usb_pack_size : len;
                        for(int i=0; i<seg_len; i++)
                        {
                            pack_bytes[i] = bytes[offset + i];
                        }
                        for(int i=seg_len; i<usb_pack_size; i++)
                        {
                            pack_bytes[i] = 0;
                        }
                        int iRet = spv40_hid.spv40_hid_write(pack_bytes, pack_bytes.Length, ref actual_len,1000);
                        if (iRet != 0)
                        {
                            my_log.write(String.Format("read spv40_hid read error:{0}\r\n", iRet));
                            return -1;
                        }

                        len -= seg_len;
                        offset += seg_len;
                    }
                }
                bool recved = false;
                // Deadline for the whole reply. It is checked only between passes of the loop, so
                // one blocking HID read can end after it.
                DateTime time_end = DateTime.Now.AddMilliseconds(timeout);

                do
                {
                    if (is_serial_update)
                    {
                        // Takes bytes until none are buffered or a frame completes; if neither
                        // yields a frame, the do loop polls again until the deadline.
                        while (update_serial.BytesToRead > 0)
                        {
                            byte data_in = (byte)update_serial.ReadByte();
                            log_bytes.Add(data_in);
                            if (msg_recv.msg_recv_handler(data_in))
                            {
                                recved = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        byte[] pack_bytes = new byte[usb_pack_size];
                        int actual_len = 0;
                        // Each read asks for a full packet, and all 512 bytes are fed to the
                        // parser whatever actual_len says. Padding bytes that do not match the
                        // first magic byte are discarded by the parser.
                        int iRet = spv40_hid.spv40_hid_read(pack_bytes, pack_bytes.Length, ref actual_len, 10000);


                        if (iRet == 0)
                        {
                            for (int i=0; i<usb_pack_size; i++)
                            {
                                byte data_in = pack_bytes[i];
                                log_bytes.Add(data_in);
                                if (msg_recv.msg_recv_handler(data_in))
                                {
                                    recved = true;
                                    break;
                                }
                            }
                        }
                        else if (iRet == (int)libusb_error.LIBUSB_ERROR_TIMEOUT)
                        {

                        }
                        else
                        {
                            // A read timeout just loops again; any other nonzero result ends the
                            // exchange with -2.
                            my_log.write(String.Format("read spv40_hid read error:{0}\r\n", iRet));
                            return -2;
                        }
                    }

                } while (DateTime.Now < time_end && (!recved));

                // Logs every byte received in this exchange, USB padding included, whether or not
                // a frame completed.
                my_log.write("recv:" + BitConverter.ToString(log_bytes.ToArray()).Replace("-", " ") + "\r\n");

                if (!recved)
                {
                    my_log.write("odt_transmit timeout!\r\n");
                    return -3;
                }
            }
            catch (Exception ep)
            {
                my_log.write("odt_transmit err:" + ep.Message + "\r\n");
                return -4;
            }

            return 0;
        }

        //handshake
        byte msg_seq = 0;

        /// <summary>
        /// Sends an empty request with flag 0 for serial and 1 for USB and waits 500 ms. On success
        /// spv_info receives the reply body; on failure it stays empty.
        /// </summary>
        public int odt_cmd_handshake(out byte[] spv_info)
        {
            spv_info = new byte[0];

            message msg_send = new message();
            message msg_recv = new message();

            byte flag = (byte)(is_serial_update ? 0 : 1);

            msg_send.msg_create(message.MSG_CMD_HANDSHAKE | message.msg_cmd_type_req, msg_seq, flag, new Byte[0]);

            int iRet = odt_transmit(msg_send, ref msg_recv, 500);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_HANDSHAKE | message.msg_cmd_type_rsp))
            {
                my_log.write("handshake ack cmd error!\r\n");
                return -1;
            }

            // Take(length) limits the copy to the reported length; a bodyless reply leaves content
            // as the new parser's empty array, giving an empty result.
            spv_info = msg_recv.msg_body.content.Take(msg_recv.msg_head.length).ToArray();

            return 0;
        }

        /// <summary>
        /// Sends a 16-byte body: addr, data_len and data_slice as 4-byte values in host byte order,
        /// then 4 zero bytes. It then waits for the matching response.
        /// </summary>
        public int odt_cmd_set_flash_write_area(UInt32 addr, int data_len, int data_slice)
        {
            message msg_send = new message();
            message msg_recv = new message();

            List<byte> content = new List<byte>();
            content.AddRange(BitConverter.GetBytes(addr));
            content.AddRange(BitConverter.GetBytes(data_len));
            content.AddRange(BitConverter.GetBytes(data_slice));
            content.AddRange(new byte[4] {0,0,0,0});

            msg_send.msg_create(message.MSG_CMD_SET_FLASH_WRITE_AREA | message.msg_cmd_type_req, msg_seq, 0, content.ToArray());

            // The timeout grows by 100 ms per whole 4096 bytes on top of 500 ms. data_len 1048576
            // gives 256*100+500 = 26100 ms, anything under 4096 gives 500, and 2097152 would give
            // 51700 and is capped at 30000.
            int time_out = (data_len/4096) * 100 + 500;
            time_out = time_out < 30000 ? time_out : 30000;
            int iRet = odt_transmit(msg_send, ref msg_recv, time_out);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_SET_FLASH_WRITE_AREA | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_set_flash_write_area ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Sends datas as the body, so its length must fit the 16-bit length field. Success also
        /// requires the first reply body byte, a status, to be 0.
        /// </summary>
        public int odt_cmd_write_flash_data(byte[] datas)
        {
            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_WRITE_FLASH_DATA | message.msg_cmd_type_req, msg_seq, 0, datas);

            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_WRITE_FLASH_DATA | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_write_flash_data ack cmd error!\r\n");
                return -1;
            }

            if (msg_recv.msg_body.content[0] != 0)
            {
                my_log.write(String.Format("odt_cmd_write_flash_data ack status error:{0}!\r\n", msg_recv.msg_body.content[0]));

                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Same 16-byte body layout as the write-area request, but with a fixed 1000 ms timeout.
        /// </summary>
        public int odt_cmd_set_flash_read_area(UInt32 addr, int data_len, int data_slice)
        {
            message msg_send = new message();
            message msg_recv = new message();

            List<byte> content = new List<byte>();
            content.AddRange(BitConverter.GetBytes(addr));
            content.AddRange(BitConverter.GetBytes(data_len));
            content.AddRange(BitConverter.GetBytes(data_slice));
            content.AddRange(new byte[4] { 0, 0, 0, 0 });

            msg_send.msg_create(message.MSG_CMD_SET_FLASH_READ_AREA | message.msg_cmd_type_req, msg_seq, 0, content.ToArray());

            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_SET_FLASH_READ_AREA | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_set_flash_read_area ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// On success datas gets exactly msg_head.length bytes of the reply body; on failure it
        /// stays empty.
        /// </summary>
        public int odt_cmd_read_flash_data(out byte[] datas)
        {
            datas = new byte[0];

            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_READ_FLASH_DATA | message.msg_cmd_type_req, msg_seq, 0, new byte[0]);
            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_READ_FLASH_DATA | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_read_flash_data ack cmd error!\r\n");
                return -1;
            }

            datas = new byte[msg_recv.msg_head.length];
            msg_recv.msg_body.content.Take(msg_recv.msg_head.length).ToArray().CopyTo(datas, 0);

            return 0;
        }

        public int odt_cmd_end_and_reboot()
        {
            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_END_AND_REBOOT | message.msg_cmd_type_req, msg_seq, 0, new byte[0]);
            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_END_AND_REBOOT | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_end_and_reboot ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// id is the first 4 reply body bytes, read in host byte order.
        /// </summary>
        public int odt_cmd_read_flash_id(out UInt32 id)
        {
            id = 0;

            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_READ_FLASH_ID | message.msg_cmd_type_req, msg_seq, 0, new byte[0]);
            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_READ_FLASH_ID | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_read_flash_id ack cmd error!\r\n");
                return -1;
            }

            id = BitConverter.ToUInt32(msg_recv.msg_body.content, 0);

            return 0;
        }

        public int odt_cmd_read_flash_sr(out UInt32 sr)
        {
            sr = 0;

            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_READ_FLASH_SR | message.msg_cmd_type_req, msg_seq, 0, new byte[0]);
            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_READ_FLASH_SR | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_read_flash_sr ack cmd error!\r\n");
                return -1;
            }

            sr = BitConverter.ToUInt32(msg_recv.msg_body.content, 0);

            return 0;
        }

        /// <summary>
        /// sr goes out as a 4-byte body in host byte order.
        /// </summary>
        public int odt_cmd_write_flash_sr(UInt32 sr)
        {
            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_WRITE_FLASH_SR | message.msg_cmd_type_req, msg_seq, 0, BitConverter.GetBytes(sr));
            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_WRITE_FLASH_SR | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_write_flash_sr ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Same 16-byte body layout as the flash area requests, sent with the RAM write command.
        /// </summary>
        public int odt_cmd_set_ram_write_area(UInt32 addr, int data_len, int data_slice)
        {
            message msg_send = new message();
            message msg_recv = new message();

            List<byte> content = new List<byte>();
            content.AddRange(BitConverter.GetBytes(addr));
            content.AddRange(BitConverter.GetBytes(data_len));
            content.AddRange(BitConverter.GetBytes(data_slice));
            content.AddRange(new byte[4] { 0, 0, 0, 0 });

            msg_send.msg_create(message.MSG_CMD_SET_RAM_WRITE_AREA | message.msg_cmd_type_req, msg_seq, 0, content.ToArray());

            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_SET_RAM_WRITE_AREA | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_set_ram_write_area ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Unlike the flash write, no status byte is checked here, only the response cmd.
        /// </summary>
        public int odt_cmd_write_ram_data(byte[] datas)
        {
            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_WRITE_RAM_DATA | message.msg_cmd_type_req, msg_seq, 0, datas);

            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_WRITE_RAM_DATA | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_write_ram_data ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

        public int odt_cmd_set_ram_read_area(UInt32 addr, int data_len, int data_slice)
        {
            message msg_send = new message();
            message msg_recv = new message();

            List<byte> content = new List<byte>();
            content.AddRange(BitConverter.GetBytes(addr));
            content.AddRange(BitConverter.GetBytes(data_len));
            content.AddRange(BitConverter.GetBytes(data_slice));
            content.AddRange(new byte[4] { 0, 0, 0, 0 });

            msg_send.msg_create(message.MSG_CMD_SET_RAM_READ_AREA | message.msg_cmd_type_req, msg_seq, 0, content.ToArray());

            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_SET_RAM_READ_AREA | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_set_ram_read_area ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Mirrors the flash read: datas is sized from the reply header and stays empty on failure.
        /// </summary>
        public int odt_cmd_read_ram_data(out byte[] datas)
        {
            datas = new byte[0];

            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_READ_RAM_DATA | message.msg_cmd_type_req, msg_seq, 0, new byte[0]);
            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_READ_RAM_DATA | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_read_ram_data ack cmd error!\r\n");
                return -1;
            }

            datas = new byte[msg_recv.msg_head.length];
            msg_recv.msg_body.content.Take(msg_recv.msg_head.length).ToArray().CopyTo(datas, 0);

            return 0;
        }

        /// <summary>
        /// addr is sent as a 4-byte body in host byte order; success means only that the target
        /// acknowledged the command.
        /// </summary>
        public int odt_cmd_ram_jump(UInt32 addr)
        {
            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_RAM_JUMP | message.msg_cmd_type_req, msg_seq, 0, BitConverter.GetBytes(addr));
            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_RAM_JUMP | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_ram_jump ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The body is pins followed by mfps, so the target receives pins.Length + mfps.Length
        /// bytes with no separator or counts.
        /// </summary>
        public int odt_cmd_switch_flash(byte[] pins, byte[] mfps)
        {
            message msg_send = new message();
            message msg_recv = new message();

            msg_send.msg_create(message.MSG_CMD_SWITCH_FLASH | message.msg_cmd_type_req, msg_seq, 0, pins.Concat(mfps).ToArray());
            int iRet = odt_transmit(msg_send, ref msg_recv, 1000);

            if (iRet != 0)
            {
                return -1;
            }

            if (msg_recv.msg_head.cmd != (message.MSG_CMD_SWITCH_FLASH | message.msg_cmd_type_rsp))
            {
                my_log.write("odt_cmd_switch_flash ack cmd error!\r\n");
                return -1;
            }

            return 0;
        }

    }
}
