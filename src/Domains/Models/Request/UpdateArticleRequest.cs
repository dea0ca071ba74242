/*
 * Article update input: status and text fields, base64 cover, formats, proposal and token
 * references, start date and sources; Formats and Sources default to empty lists.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class UpdateArticleRequest
{
    public string Status { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public string CoverBase64 { get; set; }

    public List<string> Formats { get; set; } = [];

    public string ProposalId { get; set; }

    public string DescriptionProposition { get; set; }

    public string TokenUri { get; set; }

    public long? TokenId { get; set; }

    public DateTime? StartDate { get; set; }

    public List<DocumentRequest> Sources { get; set; } = [];
}
