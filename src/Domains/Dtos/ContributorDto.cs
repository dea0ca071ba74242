/*
 * Contributor view adding submitted links and the linked user to ContributorLightDto.
 */
namespace Com.Brimedor.Domains.Dtos;

public record ContributorDto : ContributorLightDto
{
    public List<string> Links { get; init; } = [];

    public UserLightDto User { get; init; }
}
