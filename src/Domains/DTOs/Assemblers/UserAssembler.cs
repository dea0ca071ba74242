/*
 * Builds three views of a User with different detail: a light DTO for embedding in other DTOs, a
 * full profile DTO with its bibliography sources, and a connected-user DTO. When DeletedAt is set,
 * every view replaces the first name with the fixed text "Compte supprimé" and the last name with
 * an empty string. Email, Avatar and the other fields are still copied. The sequence and page
 * overloads reuse the single-item mappings.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Domains.DTOs.Assemblers;

public static class UserAssembler
{
    public static UserLightDto ToUserLightDto(this User u)
    {
        if (u is null) return null;
        return new UserLightDto
        {
            UserId = u.UserId,
            Firstname = u.DeletedAt is not null ? "Compte supprimé" : u.Firstname,
            Lastname = u.DeletedAt is not null ? "" : u.Lastname,
            Title = u.Title,
            Email = u.Email,
            Avatar = u.Avatar,
            Role = u.Role.ToString(),
            VoteEnabled = u.VoteEnabled,
            DeletedAt = u.DeletedAt
        };
    }

    public static UserDto ToUserDto(this User u)
    {
        if (u is null) return null;
        // BibliographySources is mapped through CommonAssembler and materialised at once with
        // ToList. A null collection therefore throws instead of giving a null list.
        return new UserDto
        {
            UserId = u.UserId,
            Firstname = u.DeletedAt is not null ? "Compte supprimé" : u.Firstname,
            Lastname = u.DeletedAt is not null ? "" : u.Lastname,
            Title = u.Title,
            Biography = u.Biography,
            Bibliography = u.Bibliography,
            TrainingSchool = u.TrainingSchool,
            Organisation = u.Organisation,
            VoteEnabled = u.VoteEnabled,
            CreatedAt = u.CreatedAt,
            DeletedAt = u.DeletedAt,
            Avatar = u.Avatar,
            Email = u.Email,
            Role = u.Role.ToString(),
            Step = u.Step,
            BibliographySources = u.BibliographySources.ToDocumentDto().ToList()
        };
    }
    /// <summary>
    /// The smallest view has no Title, profile texts or dates, but it keeps Step and the same
    /// deleted-account name masking.
    /// </summary>
    public static UserConnected ToUserConnectedDto(this User u)
    {
        if (u is null) return null;
        return new UserConnected
        {
            UserId = u.UserId,
            Firstname = u.DeletedAt is not null ? "Compte supprimé" : u.Firstname,
            Lastname = u.DeletedAt is not null ? "" : u.Lastname,
            Avatar = u.Avatar,
            Email = u.Email,
            Role = u.Role.ToString(),
            Step = u.Step,
            VoteEnabled = u.VoteEnabled
        };
    }

    public static IEnumerable<UserDto> ToUserDto(this IEnumerable<User> j)
        => j.Select(a => a.ToUserDto());

    public static IEnumerable<UserLightDto> ToUserLightDto(this IEnumerable<User> j)
        => j.Select(a => a.ToUserLightDto());

    /// <summary>
    /// Same paging copy as in the notification mapping: the counters pass through unchanged and
    /// Rows is mapped lazily through ToUserDto.
    /// </summary>
    public static PaginationResult<UserDto> ToUserDto(this PaginationResult<User> j)
        => new PaginationResult<UserDto>
        {
            CurrentPage = j.CurrentPage,
            Rows = j.Rows.ToUserDto(),
            PageCount = j.PageCount,
            PageSize = j.PageSize,
            RowCount = j.RowCount,
            TotalRowCount = j.TotalRowCount
        };
}
