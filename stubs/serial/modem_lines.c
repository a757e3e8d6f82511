/*
 * Stand-in for a serial device's modem lines. Mono's SerialPort.Open sets DTR/RTS with ioctl, which a
 * pseudo-terminal refuses ("Inappropriate ioctl for device"). Loaded with LD_PRELOAD, this library
 * lets TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC succeed on such a device, keeping the line state itself.
 * Build: gcc -shared -fPIC -o libmodemlines.so modem_lines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && arg != 0)
    {
        switch (request)
        {
        case TIOCMGET: *(int *)arg = modem_lines; return 0;
        case TIOCMSET: modem_lines = *(int *)arg; return 0;
        case TIOCMBIS: modem_lines |= *(int *)arg; return 0;
        case TIOCMBIC: modem_lines &= ~*(int *)arg; return 0;
        }
    }
    return result;
}
