/*
 * Static extension methods turn Document and Signalement entities into DTOs and write enum values
 * as strings. The list overloads use a lazy Select over the single-item versions, so a null item
 * becomes a null entry.
 */
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.DTOs.Assemblers;

public static class CommonAssembler
{
    /// <summary>
    /// A document with a SourceUrl is reported as a URL source at that address. Otherwise it is a
    /// FILE served from its download route: Id 7 gives /document/7/download.
    /// </summary>
    public static DocumentDto ToDocumentDto(this Document d)
    {
        if (d is null) return null;
        return new DocumentDto {
            Id = d.Id,
            Name = d.Name,
            Url = d.SourceUrl is not null ? d.SourceUrl : $"/document/{d.Id}/download",
            SourceType = d.SourceUrl is not null ? SourceType.URL.ToString() : SourceType.FILE.ToString()
        };
    }

    public static IEnumerable<DocumentDto> ToDocumentDto(this IEnumerable<Document> j)
        => j.Select(a => a.ToDocumentDto());
        
    /// <summary>
    /// Both enums are written by name, and AutreRaison is copied as is.
    /// </summary>
    public static SignalementDto ToSignalementDto(this Signalement s)
    {
        if (s is null) return null;
        return new SignalementDto {
            Id = s.Id,
            RaisonSignalement = s.RaisonSignalement.ToString(),
            AutreRaison = s.AutreRaison,
            Statut = s.Statut.ToString(),
        };
    }

    public static IEnumerable<SignalementDto> ToSignalementDto(this IEnumerable<Signalement> j)
        => j.Select(a => a.ToSignalementDto());
}
