using System.Net;

namespace OpenGSQ {
    /// <summary>
    /// Contains the common instances when implementing a GameSpy query protocol using socket UDP connections
    /// </summary>
    /// <remarks>
    /// Each implemented class is think to be a black box so any kind of external usage does not break the code and can be easily replaced by different implementations
    /// </remarks>
    public abstract class ProtocolBase {

        /// <summary>
        /// Receive in a subclass may overwrite this endpoint with the address that replied.
        /// </summary>
        protected IPEndPoint _EndPoint;
        protected int        _Timeout;

        /// <summary>
        /// Challenge value
        /// </summary>
        protected byte[]     _Challenge = new byte[0];

        // ----------------------------------------------------------

        public ProtocolBase(string address, int port, int timeout = 5000) {
            // A literal IP is used as given. Any other string is resolved through DNS and only the
            // first address is kept, so a failed lookup throws from this constructor.
            _EndPoint = (IPAddress.TryParse(address, out IPAddress ip) ? new IPEndPoint(ip, port) : new IPEndPoint(Dns.GetHostAddresses(address)[0], port));
            _Timeout = timeout;
        }

    }

}
