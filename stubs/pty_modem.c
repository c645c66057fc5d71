/*
 * Stand-in for a real UART's modem-control and serial-driver ioctls, LD_PRELOADed into the
 * program so that Mono's SerialPort can open the board stand-in's pty as it opens a UART.
 * A pty has no modem lines and no serial_struct: only when the real ioctl fails with ENOTTY for
 * TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC, TIOCGSERIAL or TIOCSSERIAL is success returned
 * (TIOCMGET: no lines set; TIOCGSERIAL: a zeroed serial_struct). Every other call goes through.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...) = NULL;
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret != -1 || errno != ENOTTY)
        return ret;
    switch (request) {
    case TIOCMGET:
        *(int *)arg = 0;
        return 0;
    case TIOCGSERIAL:
        memset(arg, 0, sizeof(struct serial_struct));
        return 0;
    case TIOCMSET:
    case TIOCMBIS:
    case TIOCMBIC:
    case TIOCSSERIAL:
        return 0;
    }
    return ret;
}
