using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos;

public record AnnotationItemDto : DateActionDto
{
    /// <summary>
    /// Id
    /// </summary>
    /// <value> value </value>
    public long Id { get; init; }
    /// <summary>
    /// Content
    /// </summary>
    /// <value> value </value>
    public string Content { get; init; }
    /// <summary>
    /// Status
    /// </summary>
    /// <value> value </value>
    public string Status { get; init; }
    /// <summary>
    /// NbLike
    /// </summary>
    /// <value> value </value>
    public int NbLike { get; init; }
    /// <summary>
    /// NbDislike
    /// </summary>
    /// <value> value </value>
    public int NbDislike { get; init; }
    /// <summary>
    /// IsLikedOrDisliked
    /// </summary>
    /// <value> value </value>
    public bool? IsLikedOrDisliked { get; set; }
    /// <summary>
    /// User
    /// </summary>
    /// <value> value </value>
    public UserLightDto User { get; init; }

    /// <summary>
    /// Unlike most members, Sources has a setter and can be swapped after construction.
    /// </summary>
    public List<DocumentDto> Sources { get; set; }
    public List<SignalementDto> Signalements { get; init; }

    /// <summary>
    /// Both lists start empty so callers can add to them without a null check. An initializer that
    /// sets either list replaces the empty one.
    /// </summary>
    public AnnotationItemDto() {
        Sources = new();
        Signalements = new();
    }
}
