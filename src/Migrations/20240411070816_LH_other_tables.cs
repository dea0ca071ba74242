/*
 * Creates six tables on PostgreSQL: password reset tokens, resources, votes on articles, likes on
 * comments, likes on annotation items, and Signalements that point at comments or annotation
 * items. It then indexes their foreign key columns and makes resource labels unique. Up builds
 * every table before the indexes that refer to it, and Down drops the same tables in the reverse
 * of creation order. Every table gets an identity bigint key, and user references are text columns
 * pointing at Users.UserId. The migration therefore needs Articles, Comments, AnnotationItems and
 * Users to exist already.
 */
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Com.Brimedor.Migrations;

/// <inheritdoc />
[DbContext(typeof(BrimedorContext))]
[Migration("20240411070816_LH_other_tables")]
public partial class LH_other_tables : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // IdentityByDefaultColumn numbers rows from a sequence but still lets an insert supply its
        // own Id. UserId and Token carry no foreign key, unique constraint or index here, so a
        // token row can name a user that is gone, and equal tokens are not refused. IsUsed and
        // ExpirationDateTime are non-null, so every row states both.
        migrationBuilder.CreateTable(
            name: "PasswordResetTokens",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                UserId = table.Column<string>(type: "text", nullable: true),
                Token = table.Column<string>(type: "text", nullable: true),
                IsUsed = table.Column<bool>(type: "boolean", nullable: false),
                ExpirationDateTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_PasswordResetTokens", x => x.Id);
            });

        // Resources stands alone, with no foreign keys. Its only constraint besides the key is the
        // unique index on Label created further down.
        migrationBuilder.CreateTable(
            name: "Resources",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                Label = table.Column<string>(type: "text", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Resources", x => x.Id);
            });

        // ArticleId is required while UserId may be null. No unique constraint covers ArticleId
        // and UserId, so keeping one vote per user on an article is left to the application, as
        // the vote tests expect with USER_VOTE_ALREADY_DONE. UpdatedAt and DeletedAt are nullable
        // timestamps beside the required CreatedAt.
        migrationBuilder.CreateTable(
            name: "Votes",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                IsAproved = table.Column<bool>(type: "boolean", nullable: false),
                ArticleId = table.Column<long>(type: "bigint", nullable: false),
                UserId = table.Column<string>(type: "text", nullable: true),
                Comment = table.Column<string>(type: "text", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Votes", x => x.Id);
                // With Cascade, deleting an article row deletes its votes with it. An update that
                // only sets a DeletedAt column leaves them in place.
                table.ForeignKey(
                    name: "FK_Votes_Articles_ArticleId",
                    column: x => x.ArticleId,
                    principalTable: "Articles",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // No onDelete is given, so the constraint is NO ACTION: deleting a user who still
                // has votes fails instead of removing or nulling them.
                table.ForeignKey(
                    name: "FK_Votes_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // Like is a required boolean, so each row is either a like or a dislike, never neither.
        // Both CommentId and UserId are nullable.
        migrationBuilder.CreateTable(
            name: "LikeCommentaires",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                UserId = table.Column<string>(type: "text", nullable: true),
                CommentId = table.Column<long>(type: "bigint", nullable: true),
                Like = table.Column<bool>(type: "boolean", nullable: false),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_LikeCommentaires", x => x.Id);
                // Both keys here use NO ACTION, so a comment or user that still has like rows
                // cannot be deleted until those rows are gone.
                table.ForeignKey(
                    name: "FK_LikeCommentaires_Comments_CommentId",
                    column: x => x.CommentId,
                    principalTable: "Comments",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_LikeCommentaires_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // This has the same shape as LikeCommentaires, with AnnotationItemId in place of
        // CommentId.
        migrationBuilder.CreateTable(
            name: "LikeAnnotationItems",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                UserId = table.Column<string>(type: "text", nullable: true),
                AnnotationItemId = table.Column<long>(type: "bigint", nullable: true),
                Like = table.Column<bool>(type: "boolean", nullable: false),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_LikeAnnotationItems", x => x.Id);
                // An annotation item that still has likes or Signalements rows cannot be deleted,
                // because these NO ACTION keys refuse it.
                table.ForeignKey(
                    name: "FK_LikeAnnotationItems_AnnotationItems_AnnotationItemId",
                    column: x => x.AnnotationItemId,
                    principalTable: "AnnotationItems",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_LikeAnnotationItems_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // CommentId and AnnotationItemId are both nullable. Nothing in the schema requires exactly
        // one of them to be set. RaisonSignalement and Statut are integer columns with no check
        // constraint on their values, and only Statut is required. Unlike the like and vote
        // tables, this table has no DeletedAt.
        migrationBuilder.CreateTable(
            name: "Signalements",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                RaisonSignalement = table.Column<int>(type: "integer", nullable: true),
                AutreRaison = table.Column<string>(type: "text", nullable: true),
                Statut = table.Column<int>(type: "integer", nullable: false),
                UserId = table.Column<string>(type: "text", nullable: true),
                CommentId = table.Column<long>(type: "bigint", nullable: true),
                AnnotationItemId = table.Column<long>(type: "bigint", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Signalements", x => x.Id);
                // This table has three independent foreign keys, none with a delete action. A
                // report therefore blocks deletion of the item, comment or user it names.
                table.ForeignKey(
                    name: "FK_Signalements_AnnotationItems_AnnotationItemId",
                    column: x => x.AnnotationItemId,
                    principalTable: "AnnotationItems",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_Signalements_Comments_CommentId",
                    column: x => x.CommentId,
                    principalTable: "Comments",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_Signalements_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // PostgreSQL does not index the referencing side of a foreign key by itself. These indexes
        // keep joins by item, comment, article or user, and the checks made when a referenced row
        // is deleted, from scanning the whole table.
        migrationBuilder.CreateIndex(
            name: "IX_LikeAnnotationItems_AnnotationItemId",
            table: "LikeAnnotationItems",
            column: "AnnotationItemId");

        migrationBuilder.CreateIndex(
            name: "IX_LikeAnnotationItems_UserId",
            table: "LikeAnnotationItems",
            column: "UserId");

        migrationBuilder.CreateIndex(
            name: "IX_LikeCommentaires_CommentId",
            table: "LikeCommentaires",
            column: "CommentId");

        migrationBuilder.CreateIndex(
            name: "IX_LikeCommentaires_UserId",
            table: "LikeCommentaires",
            column: "UserId");

        // A PostgreSQL unique index treats NULLs as distinct. Many rows without a label are
        // accepted, but a second row with an equal label is refused.
        migrationBuilder.CreateIndex(
            name: "IX_Resources_Label",
            table: "Resources",
            column: "Label",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_Signalements_AnnotationItemId",
            table: "Signalements",
            column: "AnnotationItemId");

        migrationBuilder.CreateIndex(
            name: "IX_Signalements_CommentId",
            table: "Signalements",
            column: "CommentId");

        migrationBuilder.CreateIndex(
            name: "IX_Signalements_UserId",
            table: "Signalements",
            column: "UserId");

        // This index also serves the cascade from Articles, which finds the votes to delete by
        // ArticleId.
        migrationBuilder.CreateIndex(
            name: "IX_Votes_ArticleId",
            table: "Votes",
            column: "ArticleId");

        migrationBuilder.CreateIndex(
            name: "IX_Votes_UserId",
            table: "Votes",
            column: "UserId");
    
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Each DropTable also removes that table's indexes and foreign keys, so no DropIndex calls
        // are needed. All rows in these six tables are lost.
        migrationBuilder.DropTable(
            "Signalements");

        migrationBuilder.DropTable(
            "LikeAnnotationItems");

        migrationBuilder.DropTable(
            "LikeCommentaires");

        migrationBuilder.DropTable(
            "Votes");

        migrationBuilder.DropTable(
            "Resources");

        migrationBuilder.DropTable(
            "PasswordResetTokens");
    }
}
