/*
 * Document given by name with a source URL and base64 content.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class DocumentRequest
{
    public string Name { get; set; }

    public string SourceUrl { get; set; }

    public string ContentBase64 { get; set; }
}
