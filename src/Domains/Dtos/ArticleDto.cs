using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Com.Brimedor.Domains;
using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos;

public record ArticleDto : DateActionDto
{
  private readonly long _id = default!;
  private readonly string _coverImage = default!;
  private readonly string _description = default!;
  private readonly float _fundingAmount = default!;
  private readonly float _fundingCollected = default!;
  private readonly string _status = default!;
  private readonly string _statusLabel = default!;
  private readonly UserDto _owner = default!;
  private readonly List<UserLightDto> _contributors = new();
  private readonly List<UserLightDto> _supporters = new();
  private readonly List<UserLightDto> _followers = new();
  private readonly int _commentCount = default!;
  private readonly string _title = default!;
  private readonly ThemeDto _theme = default!;
  private readonly string _regime = default!;
  private readonly bool _isFundingRequest = default!;
  private readonly List<string> _formats = new();
  private readonly string _otherFormat = default!;
  private readonly List<string> _resources = new();
  private readonly string _otherResource = default!;
  private readonly List<DocumentDto> _documents = new();
  private List<DocumentDto> _sources = new();
  private string _titleDraft = default!;
  private string _coverImageDraft = default!;
  private string _descriptionDraft = default!;
  private List<DocumentDto> _sourcesDraft = new();
  private string _proposalId = default!;
  private string _descriptionProposition = default!;
  private string _tokenUri = default!;
  private long? _tokenId = default!;
  private DateTime? _startDate = default!;
  private bool _hasVoted = default!;
  private int _voteCount = default!;
  private int _voteApprovedCount = default!;
  private string _videoUrl = default!;
  private string _audioUrl = default!;

  public long Id
  {
    get => _id;
    init => _id = value;
  }

  public string CoverImage
  {
    get => _coverImage;
    init => _coverImage = value;
  }

  public string Description
  {
    get => _description;
    init => _description = value;
  }

  public float FundingAmount
  {
    get => _fundingAmount;
    init => _fundingAmount = value;
  }

  public float FundingCollected
  {
    get => _fundingCollected;
    init => _fundingCollected = value;
  }

  public string Status
  {
    get => _status;
    init => _status = value;
  }

  public string StatusLabel
  {
    get => _statusLabel;
    init => _statusLabel = value;
  }

  public UserDto Owner
  {
    get => _owner;
    init => _owner = value;
  }

  public List<UserLightDto> Contributors
  {
    get => _contributors;
    init => _contributors = value;
  }

  public List<UserLightDto> Supporters
  {
    get => _supporters;
    init => _supporters = value;
  }

  public List<UserLightDto> Followers
  {
    get => _followers;
    init => _followers = value;
  }

  public int CommentCount
  {
    get => _commentCount;
    init => _commentCount = value;
  }

  public string Title
  {
    get => _title;
    init => _title = value;
  }

  public ThemeDto Theme
  {
    get => _theme;
    init => _theme = value;
  }

  public string Regime
  {
    get => _regime;
    init => _regime = value;
  }

  public bool IsFundingRequest
  {
    get => _isFundingRequest;
    init => _isFundingRequest = value;
  }

  public List<string> Formats
  {
    get => _formats;
    init => _formats = value;
  }

  public string OtherFormat
  {
    get => _otherFormat;
    init => _otherFormat = value;
  }

  public List<string> Resources
  {
    get => _resources;
    init => _resources = value;
  }

  public string OtherResource
  {
    get => _otherResource;
    init => _otherResource = value;
  }

  public List<DocumentDto> Documents
  {
    get => _documents;
    init => _documents = value;
  }

  public List<DocumentDto> Sources
  {
    get => _sources;
    set => _sources = value;
  }

  public string TitleDraft
  {
    get => _titleDraft;
    set => _titleDraft = value;
  }

  public string CoverImageDraft
  {
    get => _coverImageDraft;
    set => _coverImageDraft = value;
  }

  public string DescriptionDraft
  {
    get => _descriptionDraft;
    set => _descriptionDraft = value;
  }

  public List<DocumentDto> SourcesDraft
  {
    get => _sourcesDraft;
    set => _sourcesDraft = value;
  }

  public string ProposalId
  {
    get => _proposalId;
    set => _proposalId = value;
  }

  public string DescriptionProposition
  {
    get => _descriptionProposition;
    set => _descriptionProposition = value;
  }

  public string TokenUri
  {
    get => _tokenUri;
    set => _tokenUri = value;
  }

  public long? TokenId
  {
    get => _tokenId;
    set => _tokenId = value;
  }

  public DateTime? StartDate
  {
    get => _startDate;
    set => _startDate = value;
  }

  public bool HasVoted
  {
    get => _hasVoted;
    set => _hasVoted = value;
  }

  public int VoteCount
  {
    get => _voteCount;
    set => _voteCount = value;
  }

  public int VoteApprovedCount
  {
    get => _voteApprovedCount;
    set => _voteApprovedCount = value;
  }

  public string VideoUrl
  {
    get => _videoUrl;
    set => _videoUrl = value;
  }

  public string AudioUrl
  {
    get => _audioUrl;
    set => _audioUrl = value;
  }
}
