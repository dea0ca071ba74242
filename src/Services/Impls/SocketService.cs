/*
 * Holds the map from connection id to user id that SocketHub fills and empties.
 */
using System.Collections.Generic;

namespace Com.Brimedor.Services.Impls
{
    public class SocketService
    {
        public SocketService()
        {
            Sockets = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Sockets { get; set; }
    }
}
