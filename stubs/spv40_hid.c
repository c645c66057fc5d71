/*
 * Stand-in for the board maker's spv40_hid.dll (USB HID link), built as libspv40_hid.so so that
 * Mono resolves [DllImport("spv40_hid.dll")] to it. Instead of a USB device it connects to the
 * board stand-in's Unix socket /tmp/spv40_hid_VVVV_PPPP; reports cross it whole, as on USB.
 * Return codes are libusb's: 0, -1 LIBUSB_ERROR_IO, -4 LIBUSB_ERROR_NO_DEVICE, -7 LIBUSB_ERROR_TIMEOUT.
 */
#include <poll.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

static int hid_fd = -1;

int spv40_hid_init(void)
{
    return 0;
}

int spv40_hid_close(void)
{
    if (hid_fd >= 0)
        close(hid_fd);
    hid_fd = -1;
    return 0;
}

int spv40_hid_deinit(void)
{
    return spv40_hid_close();
}

int spv40_hid_open(unsigned short vid, unsigned short pid)
{
    struct sockaddr_un addr;

    spv40_hid_close();
    memset(&addr, 0, sizeof(addr));
    addr.sun_family = AF_UNIX;
    snprintf(addr.sun_path, sizeof(addr.sun_path), "/tmp/spv40_hid_%04X_%04X", vid, pid);
    hid_fd = socket(AF_UNIX, SOCK_STREAM, 0);
    if (hid_fd < 0)
        return -4;
    if (connect(hid_fd, (struct sockaddr *)&addr, sizeof(addr)) != 0) {
        spv40_hid_close();
        return -4;
    }
    return 0;
}

int spv40_hid_write(unsigned char *pbuf, int buf_len, int *actual_len, int timeout)
{
    int done = 0;

    (void)timeout;
    while (done < buf_len) {
        ssize_t n = send(hid_fd, pbuf + done, buf_len - done, MSG_NOSIGNAL);
        if (n <= 0)
            return -1;
        done += n;
    }
    *actual_len = done;
    return 0;
}

int spv40_hid_read(unsigned char *pbuf, int buf_len, int *actual_len, int timeout)
{
    struct pollfd pfd = { hid_fd, POLLIN, 0 };
    int ret = hid_fd < 0 ? -1 : poll(&pfd, 1, timeout);

    if (ret == 0)
        return -7;
    if (ret < 0)
        return -1;
    ssize_t n = recv(hid_fd, pbuf, buf_len, MSG_WAITALL);
    if (n != buf_len)
        return -1;
    *actual_len = n;
    return 0;
}
