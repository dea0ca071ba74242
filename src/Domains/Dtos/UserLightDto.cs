/*
 * Compact user summary embedded in NotificationDto and ContributorDto, including role, voting flag
 * and the nullable deletion timestamp.
 */
namespace Com.Brimedor.Domains.Dtos;

public record UserLightDto
{
    public string UserId { get; init; }

    public string Firstname { get; init; }

    public string Lastname { get; init; }

    public string Title { get; init; }

    public string Email { get; init; }

    public string Avatar { get; init; }

    public string Role { get; init; }

    public bool VoteEnabled { get; init; }

    public DateTime? DeletedAt { get; init; }
}
