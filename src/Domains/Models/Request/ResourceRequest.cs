/*
 * Body with a single Label string for a resource.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class ResourceRequest
{
    public string Label { get; set; }
}
