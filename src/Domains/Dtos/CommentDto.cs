/*
 * Holds a comment's content, author, counts, sources and signalements as a record.
 */
using System.Collections.Generic;

using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos
{
    public record CommentDto
    {
        public long Id { get; init; }

        public string Content { get; init; }

        public UserLightDto User { get; init; }

        public int NbLike { get; init; }

        public int NbDislike { get; init; }

        /// <summary>
        /// Settable after construction, unlike the init-only fields, and nullable, so null is a
        /// third value.
        /// </summary>
        public bool? IsLikedOrDisliked { get; set; }

        public List<DocumentDto> Sources { get; init; } = [];

        public List<SignalementDto> Signalements { get; init; } = [];
    }
}
