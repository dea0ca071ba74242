using System;
using System.Linq;
using System.Threading.Tasks;
using AutoWrapper.Filters;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.SignalR;

namespace Com.Brimedor.Services.Impls
{
    [AutoWrapIgnore]
    public class SocketHub : Hub<ISocketHub>
    {
        private readonly SocketService _userDataService;
        private readonly UnitOfWork _uow;

        public SocketHub(SocketService userDataService, UnitOfWork uow)
        {
            _userDataService = userDataService;
            _uow = uow;
        }

        public override Task OnConnectedAsync()
        {
            var userId = Context.GetHttpContext().Request.Query["userId"];
            var user = _uow.UserRepository.FindByConditionAsync(u => u.UserId.Equals(userId)).GetAwaiter().GetResult();

            if (user != null)
            {
                Groups.AddToGroupAsync(Context.ConnectionId, user.Role.ToString());
            }

            _userDataService.Sockets.Add(Context.ConnectionId, userId);
            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            var socket = _userDataService.Sockets.FirstOrDefault(u => u.Key.Equals(Context.ConnectionId));
            var user = _uow.UserRepository.FindByConditionAsync(u => u.UserId.Equals(socket.Value)).GetAwaiter().GetResult();

            if (user != null)
            {
                Groups.RemoveFromGroupAsync(Context.ConnectionId, user.Role.ToString());
            }

            _userDataService.Sockets.Remove(Context.ConnectionId);
            return base.OnDisconnectedAsync(exception);
        }
    }
}
