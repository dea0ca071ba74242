/*
 * Carries raw file bytes together with the file's name and content type.
 */
namespace Com.Brimedor.Domains.DTOs;

public record FileDto
{
    public byte[] FileBytes { get; set; }
    public string Name { get; set; }
    public string ContentType { get; set; }
}
