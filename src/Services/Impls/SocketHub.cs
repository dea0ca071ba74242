/*
 * A SignalR hub that tracks live connections. On connect it takes the user id from the "address"
 * claim, joins a group named after the user's role if the user exists, and records the connection
 * in the shared SocketService map. On disconnect it looks up that entry, leaves the role group and
 * removes the entry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoWrapper.Filters;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.SignalR;

namespace Com.Brimedor.Services.Impls
{
    /// <summary>
    /// Keeps AutoWrapper's response wrapping off this hub.
    /// </summary>
    [AutoWrapIgnore]
    public class SocketHub : Hub<ISocketHub>
    {
        private readonly SocketService _socketService;
        private readonly UnitOfWork _uow;

        public SocketHub(SocketService socketService, UnitOfWork uow)
        {
            _socketService = socketService;
            _uow = uow;
        }

        public override async Task OnConnectedAsync()
        {
            // the user that the connection's token names: a userId in the query proves nothing
            var userId = Context.User?.FindFirst("address")?.Value;
            var user = await _uow.UserRepository.FindByConditionAsync(u => u.UserId.Equals(userId));

            if (user != null)
            {
                await Groups.AddToGroupAsync(Context.ConnectionId, user.Role.ToString());
            }

            // Recorded even when no user matched, with the claim value, possibly null, as the user
            // id.
            _socketService.Sockets.Add(Context.ConnectionId, userId);
            await base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            // If there is no entry, this yields the default pair with a null value.
            var socket = _socketService.Sockets.FirstOrDefault(u => u.Key.Equals(Context.ConnectionId));
            var user = await _uow.UserRepository.FindByConditionAsync(u => u.UserId.Equals(socket.Value));

            if (user != null)
            {
                await Groups.RemoveFromGroupAsync(Context.ConnectionId, user.Role.ToString());
            }

            _socketService.Sockets.Remove(Context.ConnectionId);
            await base.OnDisconnectedAsync(exception);
        }
    }
}
