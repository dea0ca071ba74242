/*
 * Mutable pair of a mail subject and its body content.
 */
namespace Com.Brimedor.Domains.Dtos;

public class MailContentDto
{
    public string Subject { get; set; }

    public string Content { get; set; }
}
