/*
 * Comment text plus source documents, an empty list by default.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class CommentRequest
{
    public string Comment { get; set; }

    public List<DocumentRequest> Sources { get; set; } = [];
}
