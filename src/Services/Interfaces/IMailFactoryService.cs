/*
 * Declares one parameterless task for sending mails in bulk.
 */
namespace Com.Brimedor.Services.Interfaces
{
    public interface IMailFactoryService
    {
        public Task BulkSendMails();
    }

   
}
