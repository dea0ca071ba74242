/*
 * Input for creating an article: title, description, base64 cover, float funding figures, regime,
 * format and resource lists each with a free-text alternative, optional theme, proposal and token
 * references, start date and documents.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class CreateArticleRequest
{
    public string Title { get; set; }

    public string Description { get; set; }

    public string CoverBase64 { get; set; }

    public float FundingAmount { get; set; }

    public float FundingCollected { get; set; }

    public bool IsFundingRequest { get; set; }

    public string Regime { get; set; }

    /// <summary>
    /// Formats, Resources and Documents start empty rather than null when omitted.
    /// </summary>
    public List<string> Formats { get; set; } = [];

    public string OtherFormat { get; set; }

    public long? ThemeId { get; set; }

    public List<string> Resources { get; set; } = [];

    public string OtherResource { get; set; }

    public string ProposalId { get; set; }

    public string DescriptionProposition { get; set; }

    public string TokenUri { get; set; }

    public long? TokenId { get; set; }

    public DateTime? StartDate { get; set; }

    public List<DocumentRequest> Documents { get; set; } = [];
}
