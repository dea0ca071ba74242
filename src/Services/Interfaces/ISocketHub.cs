/*
 * Declares a single asynchronous callback that receives an error message.
 */
namespace Com.Brimedor.Services.Interfaces
{
    public interface ISocketHub
    {
        Task OnError(string error);      
    }
}
