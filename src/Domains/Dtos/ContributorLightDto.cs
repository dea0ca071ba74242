/*
 * Compact contributor view with identity, status, the offered resource, a summary of the related
 * article and attached documents, which default to an empty list.
 */
using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos;

public record ContributorLightDto
{
    public long Id { get; init; }

    public string Fullname { get; init; }

    public string Email { get; init; }

    public string Status { get; init; }

    public string Resource { get; init; }

    public ArticleLightDto Article { get; init; }

    public List<DocumentDto> ContributorDocuments { get; init; } = [];
}
