/*
 * Mutable subject and body text for a notification message.
 */
namespace Com.Brimedor.Domains.Dtos;

public class NotifContentDto
{
    public string Subject { get; set; }

    public string Content { get; set; }
}
