/* Stand-in part for the serial devices: lets Mono's SerialPort open a socat pseudo-terminal (see stubs/serial_device.py). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
/* Lets Mono's SerialPort open a pseudo-terminal: modem-line ioctls that a pty rejects are reported as done.
   Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl ; run Mono with LD_PRELOAD=<path>/ptyshim.so.
   Under Mono 6.8, SerialPort.Open() on a pty otherwise fails with "Inappropriate ioctl for device" (it sets RTS/DTR). */
int ioctl(int fd, unsigned long req, ...) {
    static int (*real)(int, unsigned long, ...) = 0;
    if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
    int r = real(fd, req, arg);
    if (r < 0 && (errno == ENOTTY || errno == EINVAL) &&
        (req == TIOCMBIS || req == TIOCMBIC || req == TIOCMSET || req == TIOCMGET)) {
        if (req == TIOCMGET && arg) *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        errno = 0; return 0;
    }
    return r;
}
