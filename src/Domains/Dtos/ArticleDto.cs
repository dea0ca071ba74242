/*
 * Holds an article's data as a record that extends DateActionDto: identity, cover, funding
 * figures, owner and user lists, drafts, proposal, token and vote fields. Properties through
 * Documents are init-only, so only an object initializer or a with expression can set them, while
 * Sources and every property after it stay settable after construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Com.Brimedor.Domains;
using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos;

/// <summary>
/// Record equality compares the list properties by reference, so two copies whose lists hold the
/// same items are still unequal unless they share the same list instances.
/// </summary>
public record ArticleDto : DateActionDto
{
    public long Id { get; init; }

    public string CoverImage { get; init; }

    public string Description { get; init; }

    public float FundingAmount { get; init; }

    public float FundingCollected { get; init; }

    public string Status { get; init; }

    public string StatusLabel { get; init; }

    public UserDto Owner { get; init; }

    /// <summary>
    /// Each list starts as a new empty list, so it is non-null unless an initializer sets it to
    /// null.
    /// </summary>
    public List<UserLightDto> Contributors { get; init; } = new();

    public List<UserLightDto> Supporters { get; init; } = new();

    public List<UserLightDto> Followers { get; init; } = new();

    public int CommentCount { get; init; }

    public string Title { get; init; }

    public ThemeDto Theme { get; init; }

    public string Regime { get; init; }

    public bool IsFundingRequest { get; init; }

    public List<string> Formats { get; init; } = new();

    public string OtherFormat { get; init; }

    public List<string> Resources { get; init; } = new();

    public string OtherResource { get; init; }

    public List<DocumentDto> Documents { get; init; } = new();

    public List<DocumentDto> Sources { get; set; } = new();

    public string TitleDraft { get; set; }

    public string CoverImageDraft { get; set; }

    public string DescriptionDraft { get; set; }

    public List<DocumentDto> SourcesDraft { get; set; } = new();

    public string ProposalId { get; set; }

    public string DescriptionProposition { get; set; }

    public string TokenUri { get; set; }

    /// <summary>
    /// Nullable, so an unset token reads as null rather than zero.
    /// </summary>
    public long? TokenId { get; set; }

    public DateTime? StartDate { get; set; }

    public bool HasVoted { get; set; }

    public int VoteCount { get; set; }

    public int VoteApprovedCount { get; set; }

    public string VideoUrl { get; set; }

    public string AudioUrl { get; set; }
}
