/*
 * Full user profile view with the DateActionDto timestamps, biography and bibliography text,
 * training and organisation, workflow Step, voting flag and bibliography source documents.
 */
using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos;

public record UserDto : DateActionDto
{
    public string UserId { get; init; }

    public string Firstname { get; init; }

    public string Lastname { get; init; }

    public string Title { get; init; }

    public string Biography { get; init; }

    public string Bibliography { get; init; }

    public string TrainingSchool { get; init; }

    public string Organisation { get; init; }

    public string Email { get; init; }

    public string Avatar { get; init; }

    public string Role { get; init; }

    public int Step { get; init; }

    public bool VoteEnabled { get; init; }

    /// <summary>
    /// Starts as an empty list rather than null when nothing is assigned.
    /// </summary>
    public List<DocumentDto> BibliographySources { get; init; } = [];
}
