/*
 * Stand-in for the modem lines and line settings of a serial port: an LD_PRELOAD library
 * (libptymodem.so) that lets Mono's SerialPort drive a pseudo-terminal such as the stand-in
 * meter's (stubs/meter/meter.c).
 *
 * A pseudo-terminal has no RTS, DTR or other modem lines, so Linux refuses TIOCMGET, TIOCMSET,
 * TIOCMBIS and TIOCMBIC on it; and it has no character size or parity, so the kernel keeps CS8
 * without parity and glibc's tcsetattr reports EINVAL when nothing else changed (7E1 to 8N1 at
 * the same baud rate). Mono's SerialPort throws on either. Preloaded, this library answers the
 * four modem-line requests on a pseudo-terminal from lines it keeps per file descriptor, and
 * lets tcsetattr succeed there with the settings the kernel took. Every other request and
 * every other device goes to the real functions.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

static int lines[1024];

static int is_pty(int fd)
{
    struct stat st;
    /* Unix98 pseudo-terminal slaves (/dev/pts/N) have majors 136 to 143. */
    return fd >= 0 && fd < 1024 && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int ret = real(fd, request, arg), err = errno, *bits = arg;
    if (ret == 0 || (err != ENOTTY && err != EINVAL) || !is_pty(fd)) {
        errno = err;
        return ret;
    }
    switch (request) {
    case TIOCMGET: *bits = lines[fd]; return 0;
    case TIOCMSET: lines[fd] = *bits; return 0;
    case TIOCMBIS: lines[fd] |= *bits; return 0;
    case TIOCMBIC: lines[fd] &= ~*bits; return 0;
    }
    errno = err;
    return ret;
}

int tcsetattr(int fd, int actions, const struct termios *t)
{
    static int (*real)(int, int, const struct termios *);
    if (!real)
        real = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    int ret = real(fd, actions, t), err = errno;
    if (ret == 0 || err != EINVAL || !is_pty(fd)) {
        errno = err;
        return ret;
    }
    return 0;
}
