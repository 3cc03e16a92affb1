/*
 * Gives IPAddress an ordering: a null other sorts first, shorter addresses (IPv4, 4 bytes) come
 * before longer ones (IPv6, 16 bytes), and addresses of equal length compare byte by byte from the
 * first.
 */
using System.Net;
using System.Net.Sockets;

namespace BririRel.Extensions
{
    public static class IPAddressExtensions
    {
        public static int CompareTo(this IPAddress @this, IPAddress other)
        {
            if (other == null)
                return 1;
            var ba1 = @this.GetAddressBytes();
            var ba2 = other.GetAddressBytes();
            if (ba1.Length < ba2.Length)
                return -1;
            if (ba1.Length > ba2.Length)
                return 1;
            for (int i = 0; i < ba1.Length; i++)
            {
                if (ba1[i] < ba2[i])
                    return -1;
                if (ba1[i] > ba2[i])
                    return 1;
            }
            return 0;
        }
    }
}
