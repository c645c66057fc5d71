#!/usr/bin/env python3
"""Stand-in for an SPV40 board in its boot mode, for running spv40_odt without the board.

Serves the board's frame protocol over a pty linked at --port (the serial link) and over the Unix
socket /tmp/spv40_hid_VVVV_PPPP (the USB HID link, reached through stubs/spv40_hid.c), with two
16 MiB SPI flash parts (pins 24-29 and 32-37) and RAM kept in memory while it runs.
Usage: python3 stubs/spv40_device.py [--port /dev/ttyUSB9] [--vid 0000] [--pid 0000]
"""
import argparse, atexit, os, select, signal, socket, struct, sys, tty, zlib

MAGIC = b'\x42\x55\x58\x58'  # 0x58585542, little-endian
REPORT = 512
CAPTURE, VERSION, CHIP_ID = 1, 0x00010000, 0x53505634
EFUSE = [0x11111111 * i for i in range(8)]
FLASH_ID = 0x001840EF
FLASH_SIZE = 16 * 1024 * 1024
CMU_CLKEN0 = 0x20002000


def log(text):
    print(text, flush=True)


class board:
    def __init__(self):
        self.flash = {}
        self.part = 24
        self.ram = {}
        for i in range(4):
            self.ram[CMU_CLKEN0 + i] = 0xFF
        self.sr = 0
        self.write_area = {}  # 'flash'/'ram' -> [pointer, bytes allowed]
        self.read_area = {}   # 'flash'/'ram' -> [pointer, bytes left, slice]

    def part_mem(self):
        if self.part not in self.flash:
            self.flash[self.part] = bytearray(b'\xff') * FLASH_SIZE
        return self.flash[self.part]

    def where(self, kind):
        return 'part%d' % self.part if kind == 'flash' else 'RAM'

    def store(self, kind, addr, data):
        if kind == 'flash':
            a = addr & 0xFFFFFF
            self.part_mem()[a:a + len(data)] = data
        else:
            for i, b in enumerate(data):
                self.ram[addr + i] = b

    def load(self, kind, addr, n):
        if kind == 'flash':
            a = addr & 0xFFFFFF
            return bytes(self.part_mem()[a:a + n])
        return bytes(self.ram.get(addr + i, 0) for i in range(n))

    def handle(self, cmd, body):
        """Answers one request; returns the reply content."""
        code = cmd & 0xFF
        say = lambda text: log('cmd %04X %s' % (cmd, text))
        kind = 'ram' if code in (0x28, 0x29, 0x2A, 0x2B) else 'flash'
        if code == 0x10:
            say('handshake')
            return struct.pack('<11I', CAPTURE, VERSION, *EFUSE, CHIP_ID)
        if code in (0x20, 0x28):
            addr, length = struct.unpack_from('<II', body)
            self.write_area[kind] = [addr, length]
            say('set write area %s addr=%08X len=%d' % (self.where(kind), addr, length))
            return b''
        if code in (0x21, 0x29):
            area = self.write_area.get(kind)
            status = 0 if area is not None and len(body) <= area[1] else 1
            if status == 0:
                self.store(kind, area[0], body)
                say('write %s addr=%08X len=%d status=0' % (self.where(kind), area[0], len(body)))
                area[0] += len(body)
                area[1] -= len(body)
            else:
                say('write %s len=%d status=1' % (self.where(kind), len(body)))
            return bytes([status])
        if code in (0x22, 0x2A):
            addr, length, slice_ = struct.unpack_from('<III', body)
            self.read_area[kind] = [addr, length, slice_]
            say('set read area %s addr=%08X len=%d' % (self.where(kind), addr, length))
            return b''
        if code in (0x23, 0x2B):
            area = self.read_area.get(kind, [0, 0, 0])
            n = min(area[2], area[1])
            data = self.load(kind, area[0], n)
            say('read %s addr=%08X len=%d' % (self.where(kind), area[0], n))
            area[0] += n
            area[1] -= n
            return data
        if code == 0x24:
            self.part = 24
            say('end and reboot')
            return b''
        if code == 0x25:
            say('read flash id')
            return struct.pack('<I', FLASH_ID)
        if code == 0x26:
            say('read flash sr')
            return struct.pack('<I', self.sr)
        if code == 0x27:
            self.sr = struct.unpack_from('<I', body)[0]
            say('write flash sr %08X' % self.sr)
            return b''
        if code == 0x2C:
            say('ram jump addr=%08X' % struct.unpack_from('<I', body)[0])
            return b''
        if code == 0x2F:
            self.part = body[0]
            say('switch flash part%d' % self.part)
            return b''
        say('unknown cmd %04X' % cmd)
        return b''


def frame(cmd, seq, content):
    head = MAGIC + struct.pack('<HBBH', cmd, seq, 0, len(content))
    out = head + struct.pack('<I', zlib.crc32(head))
    if content:
        out += content + struct.pack('<I', zlib.crc32(content))
    return out


class link:
    """Collects bytes from one link and answers each whole frame found in them."""
    def __init__(self, dev, send):
        self.dev, self.send, self.buf = dev, send, bytearray()

    def feed(self, data):
        self.buf += data
        while True:
            i = self.buf.find(MAGIC)
            if i < 0:
                del self.buf[:max(0, len(self.buf) - 3)]
                return
            del self.buf[:i]
            if len(self.buf) < 14:
                return
            cmd, seq, flag, length, crc = struct.unpack_from('<HBBHI', self.buf, 4)
            if zlib.crc32(self.buf[:10]) != crc:
                del self.buf[:1]
                continue
            end = 14 + length + (4 if length else 0)
            if len(self.buf) < end:
                return
            body = bytes(self.buf[14:14 + length])
            if length and zlib.crc32(body) != struct.unpack_from('<I', self.buf, 14 + length)[0]:
                del self.buf[:1]
                continue
            del self.buf[:end]
            if cmd >> 8 == 1:
                self.send(frame(0x200 | (cmd & 0xFF), seq, self.dev.handle(cmd, body)))


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument('--port', default='/dev/ttyUSB9')
    ap.add_argument('--vid', default='0000')
    ap.add_argument('--pid', default='0000')
    args = ap.parse_args()
    dev = board()

    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(args.port):
        os.remove(args.port)
    os.symlink(os.ttyname(slave), args.port)
    atexit.register(lambda: os.path.islink(args.port) and os.remove(args.port))

    sock_path = '/tmp/spv40_hid_%04X_%04X' % (int(args.vid, 16), int(args.pid, 16))
    if os.path.exists(sock_path):
        os.remove(sock_path)
    server = socket.socket(socket.AF_UNIX, socket.SOCK_STREAM)
    server.bind(sock_path)
    server.listen(1)
    atexit.register(lambda: os.path.exists(sock_path) and os.remove(sock_path))
    log('serving %s and %s' % (args.port, sock_path))

    def usb_send(data):
        for i in range(0, len(data), REPORT):
            client.sendall(data[i:i + REPORT].ljust(REPORT, b'\0'))

    def serial_send(data):
        while data:
            data = data[os.write(master, data):]

    serial = link(dev, serial_send)
    client, usb = None, None
    while True:
        fds = [master, server] + ([client] if client else [])
        for fd in select.select(fds, [], [])[0]:
            if fd == master:
                serial.feed(os.read(master, 65536))
            elif fd == server:
                if client:
                    client.close()
                client, _ = server.accept()
                usb = link(dev, usb_send)
            else:
                data = client.recv(65536)
                if data:
                    usb.feed(data)
                else:
                    client.close()
                    client = None


if __name__ == '__main__':
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    try:
        main()
    except KeyboardInterrupt:
        pass
