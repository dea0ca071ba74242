/*
 * Document data returned to clients: its id, name, URL and source type.
 */
using Com.Brimedor.Domains.Entities;

namespace Com.Brimedor.Domains.DTOs;

public record DocumentDto
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Url { get; set; }
    public string SourceType { get; set; }
}
