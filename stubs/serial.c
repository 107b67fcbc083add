/* Serial-line stand-in, loaded with LD_PRELOAD: lets Mono's SerialPort open and read a pty (as made
 * by socat) in place of a real serial device.
 * - A pty has no modem lines, so the modem-line ioctls fail there with ENOTTY; where they do, this
 *   answers them as a line with no modem signals set.
 * - When the other end of the pty goes away, read returns 0 on a hung-up line, which Mono passes on
 *   as end of stream; this turns it into the I/O error that reading an unplugged device gives.
 * Every other call goes to the real function. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <poll.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int ret = real_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}

ssize_t read(int fd, void *buf, size_t count)
{
    static ssize_t (*real_read)(int, void *, size_t);
    if (!real_read)
        real_read = (ssize_t (*)(int, void *, size_t))dlsym(RTLD_NEXT, "read");
    ssize_t ret = real_read(fd, buf, count);
    struct stat st;
    if (ret == 0 && count > 0 && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)) {
        struct pollfd p = { fd, POLLIN, 0 };
        if (poll(&p, 1, 0) == 1 && (p.revents & POLLHUP)) {
            errno = EIO;
            return -1;
        }
    }
    return ret;
}
