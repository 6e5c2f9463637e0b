/*
 * STAND-IN for Windows' wininet.dll on Linux: exports InternetGetConnectedState, which
 * 002's InternetCheck.IsConnectInternet calls before every backend request. It answers
 * whether a network interface of this machine is up; loopback counts, since the backend
 * stand-in listens there. On Windows the real wininet.dll is used.
 */
#include <ifaddrs.h>
#include <net/if.h>

int InternetGetConnectedState(int description, int reserved)
{
    struct ifaddrs *interfaces, *current;
    int connected = 0;
    (void)description;
    (void)reserved;
    if (getifaddrs(&interfaces) != 0)
    {
        return 0;
    }
    for (current = interfaces; current != 0; current = current->ifa_next)
    {
        if (current->ifa_flags & IFF_UP)
        {
            connected = 1;
            break;
        }
    }
    freeifaddrs(interfaces);
    return connected;
}
