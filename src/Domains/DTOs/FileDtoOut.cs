/*
 * Describes a stored file by its URL, name and MIME type.
 */
namespace Com.Brimedor.Domains.DTOs;

public record FileDtoOut
{
    public string Url { get; set; }
    public string Name { get; set; }
    public string MimeType { get; set; }
}
