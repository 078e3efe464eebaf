/* Device stand-in for runs and tests with a serial GPS: Mono's SerialPort.Open sets the RTS and
 * DTR lines, which a Linux pseudo-terminal refuses with ENOTTY. Loaded with LD_PRELOAD, this
 * ioctl calls the real one and answers success for the modem-line requests a pseudo-terminal
 * refuses (TIOCMGET then reports no lines set). Build: cc -shared -fPIC -o ptyfix.so ptyfix.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *);
	va_list ap;
	void *arg;
	int ret;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	ret = real_ioctl(fd, request, arg);
	if (ret == -1 && errno == ENOTTY &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		if (request == TIOCMGET)
			*(int *)arg = 0;
		return 0;
	}
	return ret;
}
