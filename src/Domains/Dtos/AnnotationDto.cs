namespace Com.Brimedor.Domains.Dtos;

/// <summary>
/// All members are init-only. AnnotationItems is never preset, so it stays null unless set at
/// creation.
/// </summary>
public record AnnotationDto : DateActionDto
{
    /// <summary>
    /// Id
    /// </summary>
    /// <value> value </value>
    public long Id { get; init; }
    /// <summary>
    /// AnnotationId
    /// </summary>
    /// <value> value </value>
    public string AnnotationId { get; init; }
    /// <summary>
    /// Text
    /// </summary>
    /// <value> value </value>
    public string Text { get; init; }
    /// <summary>
    /// IsHighlighted
    /// </summary>
    /// <value> value </value>
    public bool IsHighlighted { get; init; }
    /// <summary>
    /// AnnotationItems
    /// </summary>
    /// <value> value </value>
    public List<AnnotationItemDto> AnnotationItems { get; init; }
    /// <summary>
    /// Creator
    /// </summary>
    /// <value> value </value>
    public UserLightDto Creator { get; init; }
}
