/*
 * Builds the initial PostgreSQL schema for BrimedorContext as an Entity Framework Core migration.
 * Up creates twelve tables and then their secondary indexes. Each table named as a foreign-key
 * principal is created before the tables that point at it: users and themes come before articles,
 * articles before their dependents, annotations before annotation items, and annotation items,
 * comments and contributors before documents. Most tables use bigint identity keys, but Users is
 * keyed by a text UserId that the application must supply. Deletes cascade from an article to its
 * annotations, comments, contributors, followers and supporters, and from an annotation to its
 * items. Every other foreign key uses the default no-action rule, so a delete is rejected while a
 * referencing row remains.
 */
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Com.Brimedor.Migrations;

/// <inheritdoc />
[DbContext(typeof(BrimedorContext))]
[Migration("20240411070815_LH_init_bdd")]
public partial class LH_init_bdd : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // ScheduledMails has no foreign keys, so deleting a user or an article never touches its
        // rows. The identity annotation makes PostgreSQL generate Id when an insert omits it. An
        // explicit Id is also accepted, but it does not advance the identity sequence, so a later
        // generated value can collide with it and fail the primary key. Status and
        // NumberOfAttempts are non-null integers that every insert must set. EmailReceivers and
        // Attachment are each a single text value, not an array.
        migrationBuilder.CreateTable(
            name: "ScheduledMails",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                Subject = table.Column<string>(type: "text", nullable: true),
                Content = table.Column<string>(type: "text", nullable: true),
                NameSender = table.Column<string>(type: "text", nullable: true),
                EmailSender = table.Column<string>(type: "text", nullable: true),
                EmailReceivers = table.Column<string>(type: "text", nullable: true),
                Attachment = table.Column<string>(type: "text", nullable: true),
                Status = table.Column<int>(type: "integer", nullable: false),
                ScheduledSendDate = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                NumberOfAttempts = table.Column<int>(type: "integer", nullable: false),
                Log = table.Column<string>(type: "text", nullable: true)
            },
            constraints: table =>
            {
                // The primary key constraint also creates a unique B-tree index on Id, so no
                // separate index for it is needed below.
                table.PrimaryKey("PK_ScheduledMails", x => x.Id);
            });

        // Themes must exist before Articles, because FK_Articles_Themes_ThemeId names it as a
        // principal table, and PostgreSQL rejects a constraint on a missing table.
        migrationBuilder.CreateTable(
            name: "Themes",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                Name = table.Column<string>(type: "text", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Themes", x => x.Id);
            });

        // UserId is a text key with no value generation, so every insert must provide it, and a
        // repeated value fails PK_Users. Role, Step, VoteEnabled and CreatedAt are non-null. Email
        // is nullable here, and its uniqueness comes from IX_Users_Email, which is created at the
        // end of Up.
        migrationBuilder.CreateTable(
            name: "Users",
            columns: table => new
            {
                UserId = table.Column<string>(type: "text", nullable: false),
                Firstname = table.Column<string>(type: "text", nullable: true),
                Lastname = table.Column<string>(type: "text", nullable: true),
                Title = table.Column<string>(type: "text", nullable: true),
                Biography = table.Column<string>(type: "text", nullable: true),
                Bibliography = table.Column<string>(type: "text", nullable: true),
                TrainingSchool = table.Column<string>(type: "text", nullable: true),
                Organisation = table.Column<string>(type: "text", nullable: true),
                PhoneNumber = table.Column<string>(type: "text", nullable: true),
                Email = table.Column<string>(type: "text", nullable: true),
                City = table.Column<string>(type: "text", nullable: true),
                Country = table.Column<string>(type: "text", nullable: true),
                Department = table.Column<string>(type: "text", nullable: true),
                Avatar = table.Column<string>(type: "text", nullable: true),
                Role = table.Column<int>(type: "integer", nullable: false),
                Password = table.Column<string>(type: "text", nullable: true),
                Step = table.Column<int>(type: "integer", nullable: false),
                VoteEnabled = table.Column<bool>(type: "boolean", nullable: false),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                // Seven tables hold user references in OwnerId, CreatedBy, UserId, SenderId or
                // ReceiverId columns. Each such value must match an existing UserId or be NULL,
                // and a NULL value is not checked against this table.
                table.PrimaryKey("PK_Users", x => x.UserId);
            });

        // Formats (int[]) and Resources (List<string>) are mapped by Npgsql to PostgreSQL
        // integer[] and text[] columns, so their values are stored inside the article row rather
        // than in child tables. FundingAmount and FundingCollected are real, which is single
        // precision. Above 16,777,216 not every integer can be held, so 16,777,217 is stored as
        // 16,777,216. TokenId, StartDate, ThemeId and Regime are nullable. The boolean flags are
        // non-null.
        migrationBuilder.CreateTable(
            name: "Articles",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                Title = table.Column<string>(type: "text", nullable: true),
                CoverImage = table.Column<string>(type: "text", nullable: true),
                Description = table.Column<string>(type: "text", nullable: true),
                TitleDraft = table.Column<string>(type: "text", nullable: true),
                CoverImageDraft = table.Column<string>(type: "text", nullable: true),
                DescriptionDraft = table.Column<string>(type: "text", nullable: true),
                FundingAmount = table.Column<float>(type: "real", nullable: false),
                FundingCollected = table.Column<float>(type: "real", nullable: false),
                Status = table.Column<int>(type: "integer", nullable: false),
                OwnerId = table.Column<string>(type: "text", nullable: true),
                ProposalId = table.Column<string>(type: "text", nullable: true),
                DescriptionProposition = table.Column<string>(type: "text", nullable: true),
                TokenUri = table.Column<string>(type: "text", nullable: true),
                TokenId = table.Column<long>(type: "bigint", nullable: true),
                StartDate = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                ThemeId = table.Column<long>(type: "bigint", nullable: true),
                Regime = table.Column<int>(type: "integer", nullable: true),
                IsFundingRequest = table.Column<bool>(type: "boolean", nullable: false),
                RemindVotingSent = table.Column<bool>(type: "boolean", nullable: false),
                Formats = table.Column<int[]>(type: "integer[]", nullable: true),
                OtherFormat = table.Column<string>(type: "text", nullable: true),
                Resources = table.Column<List<string>>(type: "text[]", nullable: true),
                OtherResource = table.Column<string>(type: "text", nullable: true),
                VideoUrl = table.Column<string>(type: "text", nullable: true),
                AudioUrl = table.Column<string>(type: "text", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Articles", x => x.Id);
                // ThemeId is nullable, so an article may have no theme. With no onDelete given,
                // the rule is no action, so deleting a theme that is still referenced by an
                // article fails.
                table.ForeignKey(
                    name: "FK_Articles_Themes_ThemeId",
                    column: x => x.ThemeId,
                    principalTable: "Themes",
                    principalColumn: "Id");
                // Deleting a user who still owns articles is rejected until those articles are
                // removed or their OwnerId is changed or set to NULL.
                table.ForeignKey(
                    name: "FK_Articles_Users_OwnerId",
                    column: x => x.OwnerId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // AnnotationId is a text identifier that is separate from the numeric Id key.
        // IX_Annotations_AnnotationId_ArticleId makes the pair unique. ArticleId is non-null, so
        // every annotation belongs to exactly one article.
        migrationBuilder.CreateTable(
            name: "Annotations",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                AnnotationId = table.Column<string>(type: "text", nullable: true),
                AnnotationText = table.Column<string>(type: "text", nullable: true),
                ArticleId = table.Column<long>(type: "bigint", nullable: false),
                CreatedBy = table.Column<string>(type: "text", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Annotations", x => x.Id);
                // The cascade deletes an article's annotations, and
                // FK_AnnotationItems_Annotations_AnnotationId then deletes their items. The whole
                // delete still fails if any Documents row references one of those items, because
                // FK_Documents_AnnotationItems_AnnotationItemId uses no action.
                table.ForeignKey(
                    name: "FK_Annotations_Articles_ArticleId",
                    column: x => x.ArticleId,
                    principalTable: "Articles",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // CreatedBy is nullable, and deleting a user who authored annotations is rejected
                // while those rows reference them.
                table.ForeignKey(
                    name: "FK_Annotations_Users_CreatedBy",
                    column: x => x.CreatedBy,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // ArticleId is non-null, so a comment cannot exist without its article. UserId is
        // nullable.
        migrationBuilder.CreateTable(
            name: "Comments",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                Content = table.Column<string>(type: "text", nullable: true),
                UserId = table.Column<string>(type: "text", nullable: true),
                ArticleId = table.Column<long>(type: "bigint", nullable: false),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Comments", x => x.Id);
                // Deleting an article cascades to its comments, but the delete is rejected if a
                // Documents row references one of those comments through the no-action
                // FK_Documents_Comments_CommentId.
                table.ForeignKey(
                    name: "FK_Comments_Articles_ArticleId",
                    column: x => x.ArticleId,
                    principalTable: "Articles",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // Deleting a user who has comments is rejected while the comments still reference
                // that user.
                table.ForeignKey(
                    name: "FK_Comments_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // Fullname and Email are stored on the row itself, and UserId is nullable, so a
        // contributor can be recorded without a linked user. Links uses Npgsql's string[] to
        // text[] array mapping. IX_Contributors_Email_ArticleId makes each Email unique within one
        // article.
        migrationBuilder.CreateTable(
            name: "Contributors",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                UserId = table.Column<string>(type: "text", nullable: true),
                ArticleId = table.Column<long>(type: "bigint", nullable: false),
                Status = table.Column<int>(type: "integer", nullable: false),
                Resource = table.Column<string>(type: "text", nullable: true),
                Fullname = table.Column<string>(type: "text", nullable: true),
                Email = table.Column<string>(type: "text", nullable: true),
                Links = table.Column<string[]>(type: "text[]", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Contributors", x => x.Id);
                // Deleting an article cascades to its contributors, unless a Documents row
                // references one of them through the no-action
                // FK_Documents_Contributors_ContributorId.
                table.ForeignKey(
                    name: "FK_Contributors_Articles_ArticleId",
                    column: x => x.ArticleId,
                    principalTable: "Articles",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                table.ForeignKey(
                    name: "FK_Contributors_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // Followers has only CreatedAt, with no UpdatedAt or DeletedAt columns. A follow is
        // therefore added or removed as a whole row, and IX_Followers_UserId_ArticleId allows one
        // row per user and article.
        migrationBuilder.CreateTable(
            name: "Followers",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                UserId = table.Column<string>(type: "text", nullable: true),
                ArticleId = table.Column<long>(type: "bigint", nullable: false),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Followers", x => x.Id);
                // Deleting an article deletes all of its follower rows.
                table.ForeignKey(
                    name: "FK_Followers_Articles_ArticleId",
                    column: x => x.ArticleId,
                    principalTable: "Articles",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                table.ForeignKey(
                    name: "FK_Followers_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // ArticleId is nullable, so a notification need not relate to an article. SenderId and
        // ReceiverId are two separate foreign keys to Users.
        migrationBuilder.CreateTable(
            name: "Notifications",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                Subject = table.Column<string>(type: "text", nullable: true),
                Content = table.Column<string>(type: "text", nullable: true),
                Category = table.Column<int>(type: "integer", nullable: false),
                ArticleId = table.Column<long>(type: "bigint", nullable: true),
                SenderId = table.Column<string>(type: "text", nullable: true),
                ReceiverId = table.Column<string>(type: "text", nullable: true),
                ReadAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Notifications", x => x.Id);
                // Unlike the article children above, this foreign key does not cascade. Deleting
                // an article that has notifications fails until those notifications are deleted or
                // their ArticleId is set to NULL.
                table.ForeignKey(
                    name: "FK_Notifications_Articles_ArticleId",
                    column: x => x.ArticleId,
                    principalTable: "Articles",
                    principalColumn: "Id");
                // A user cannot be deleted while any notification names them as receiver.
                table.ForeignKey(
                    name: "FK_Notifications_Users_ReceiverId",
                    column: x => x.ReceiverId,
                    principalTable: "Users",
                    principalColumn: "UserId");
                // A user cannot be deleted while any notification names them as sender.
                table.ForeignKey(
                    name: "FK_Notifications_Users_SenderId",
                    column: x => x.SenderId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // FundAmount is real, with the same single-precision limits as the Articles funding
        // columns. StripePaymentId is plain nullable text, with no index and no uniqueness
        // constraint.
        migrationBuilder.CreateTable(
            name: "Supporters",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                UserId = table.Column<string>(type: "text", nullable: true),
                FundAmount = table.Column<float>(type: "real", nullable: false),
                ArticleId = table.Column<long>(type: "bigint", nullable: false),
                StripePaymentId = table.Column<string>(type: "text", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Supporters", x => x.Id);
                // Deleting an article also deletes its supporter rows, including their
                // StripePaymentId values.
                table.ForeignKey(
                    name: "FK_Supporters_Articles_ArticleId",
                    column: x => x.ArticleId,
                    principalTable: "Articles",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // A user cannot be deleted while supporter rows still reference them.
                table.ForeignKey(
                    name: "FK_Supporters_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // AnnotationItems is created after Annotations, which it references, and before Documents,
        // which references it. AnnotationId here is the bigint Id of an Annotations row, not that
        // table's text AnnotationId column.
        migrationBuilder.CreateTable(
            name: "AnnotationItems",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                AnnotationId = table.Column<long>(type: "bigint", nullable: false),
                UserId = table.Column<string>(type: "text", nullable: true),
                Content = table.Column<string>(type: "text", nullable: true),
                Status = table.Column<int>(type: "integer", nullable: false),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_AnnotationItems", x => x.Id);
                // Deleting an annotation, directly or through an article cascade, deletes its
                // items.
                table.ForeignKey(
                    name: "FK_AnnotationItems_Annotations_AnnotationId",
                    column: x => x.AnnotationId,
                    principalTable: "Annotations",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // A user cannot be deleted while annotation items still reference them.
                table.ForeignKey(
                    name: "FK_AnnotationItems_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // Documents comes last because it references five tables created above. All five
        // foreign-key columns are nullable, so the schema lets a document reference none, one or
        // several owners. Which combination is valid is up to the application.
        migrationBuilder.CreateTable(
            name: "Documents",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                Name = table.Column<string>(type: "text", nullable: true),
                Path = table.Column<string>(type: "text", nullable: true),
                SourceUrl = table.Column<string>(type: "text", nullable: true),
                ArticleId = table.Column<long>(type: "bigint", nullable: true),
                CommentId = table.Column<long>(type: "bigint", nullable: true),
                ContributorId = table.Column<long>(type: "bigint", nullable: true),
                AnnotationItemId = table.Column<long>(type: "bigint", nullable: true),
                UserId = table.Column<string>(type: "text", nullable: true),
                Type = table.Column<int>(type: "integer", nullable: true),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                UpdatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Documents", x => x.Id);
                // With no action, an annotation item that has documents cannot be deleted, and
                // neither can any annotation or article whose cascade would reach that item.
                table.ForeignKey(
                    name: "FK_Documents_AnnotationItems_AnnotationItemId",
                    column: x => x.AnnotationItemId,
                    principalTable: "AnnotationItems",
                    principalColumn: "Id");
                // Documents do not cascade with their article. Deleting an article that still has
                // documents fails until those documents are deleted or their ArticleId is cleared.
                table.ForeignKey(
                    name: "FK_Documents_Articles_ArticleId",
                    column: x => x.ArticleId,
                    principalTable: "Articles",
                    principalColumn: "Id");
                // With no action, this blocks deleting a comment that has documents, including
                // deletes that cascade from the comment's article.
                table.ForeignKey(
                    name: "FK_Documents_Comments_CommentId",
                    column: x => x.CommentId,
                    principalTable: "Comments",
                    principalColumn: "Id");
                // With no action, this blocks deleting a contributor that has documents, including
                // deletes that cascade from the contributor's article.
                table.ForeignKey(
                    name: "FK_Documents_Contributors_ContributorId",
                    column: x => x.ContributorId,
                    principalTable: "Contributors",
                    principalColumn: "Id");
                // A user cannot be deleted while documents still reference them.
                table.ForeignKey(
                    name: "FK_Documents_Users_UserId",
                    column: x => x.UserId,
                    principalTable: "Users",
                    principalColumn: "UserId");
            });

        // The indexes are created after all tables exist. PostgreSQL does not index foreign-key
        // columns on its own. These indexes serve joins, and they also serve the referencing-row
        // lookups that run whenever a cascade or no-action delete is checked.
        migrationBuilder.CreateIndex(
            name: "IX_AnnotationItems_AnnotationId",
            table: "AnnotationItems",
            column: "AnnotationId");

        migrationBuilder.CreateIndex(
            name: "IX_AnnotationItems_UserId",
            table: "AnnotationItems",
            column: "UserId");

        // This non-unique index serves lookups by AnnotationId alone, with no article filter.
        migrationBuilder.CreateIndex(
            name: "IX_Annotations_AnnotationId",
            table: "Annotations",
            column: "AnnotationId");

        // The same AnnotationId may appear under different articles, but only once per article.
        // For example, ("a1", 5) and ("a1", 6) can coexist, while a second ("a1", 5) is rejected.
        // Rows whose AnnotationId is NULL never conflict, because PostgreSQL unique indexes treat
        // NULLs as distinct by default.
        migrationBuilder.CreateIndex(
            name: "IX_Annotations_AnnotationId_ArticleId",
            table: "Annotations",
            columns: new[] { "AnnotationId", "ArticleId" },
            unique: true);

        // This is a B-tree index on free text. PostgreSQL rejects any insert or update whose
        // indexed AnnotationText, after compression, exceeds the B-tree entry limit of roughly a
        // third of a page.
        migrationBuilder.CreateIndex(
            name: "IX_Annotations_AnnotationText",
            table: "Annotations",
            column: "AnnotationText");

        // Serves the per-article annotation lookups and the cascade from Articles.
        migrationBuilder.CreateIndex(
            name: "IX_Annotations_ArticleId",
            table: "Annotations",
            column: "ArticleId");

        // Serves the check on Annotations when a user is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Annotations_CreatedBy",
            table: "Annotations",
            column: "CreatedBy");

        // Serves the per-owner article lookups and the no-action check when a user is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Articles_OwnerId",
            table: "Articles",
            column: "OwnerId");

        // Serves the check run when a theme is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Articles_ThemeId",
            table: "Articles",
            column: "ThemeId");

        // Serves the per-article comment lookups and the cascade from Articles.
        migrationBuilder.CreateIndex(
            name: "IX_Comments_ArticleId",
            table: "Comments",
            column: "ArticleId");

        migrationBuilder.CreateIndex(
            name: "IX_Comments_UserId",
            table: "Comments",
            column: "UserId");

        // Serves the per-article contributor lookups and the cascade.
        migrationBuilder.CreateIndex(
            name: "IX_Contributors_ArticleId",
            table: "Contributors",
            column: "ArticleId");

        // This index allows one contributor per Email within an article. Several contributors with
        // a NULL Email can share an article, because NULLs do not collide in a PostgreSQL unique
        // index.
        migrationBuilder.CreateIndex(
            name: "IX_Contributors_Email_ArticleId",
            table: "Contributors",
            columns: new[] { "Email", "ArticleId" },
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_Contributors_UserId",
            table: "Contributors",
            column: "UserId");

        // Serves the no-action check run when an annotation item is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Documents_AnnotationItemId",
            table: "Documents",
            column: "AnnotationItemId");

        // Serves the no-action check run when an article is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Documents_ArticleId",
            table: "Documents",
            column: "ArticleId");

        // Serves the no-action check run when a comment is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Documents_CommentId",
            table: "Documents",
            column: "CommentId");

        // Serves the no-action check run when a contributor is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Documents_ContributorId",
            table: "Documents",
            column: "ContributorId");

        // Serves the no-action check run when a user is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Documents_UserId",
            table: "Documents",
            column: "UserId");

        // Serves the per-article follower lookups and the cascade. The composite index below leads
        // with UserId, so it cannot serve a search on ArticleId alone.
        migrationBuilder.CreateIndex(
            name: "IX_Followers_ArticleId",
            table: "Followers",
            column: "ArticleId");

        // A user can follow a given article only once, and a second insert of the same pair fails.
        // Rows with a NULL UserId are exempt, because NULLs are distinct in the index.
        migrationBuilder.CreateIndex(
            name: "IX_Followers_UserId_ArticleId",
            table: "Followers",
            columns: new[] { "UserId", "ArticleId" },
            unique: true);

        // Serves the no-action check run when an article is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Notifications_ArticleId",
            table: "Notifications",
            column: "ArticleId");

        // Serves per-receiver notification queries and the check run on user deletion.
        migrationBuilder.CreateIndex(
            name: "IX_Notifications_ReceiverId",
            table: "Notifications",
            column: "ReceiverId");

        // Serves the sender-side check run when a user is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_Notifications_SenderId",
            table: "Notifications",
            column: "SenderId");

        // Serves the per-article supporter lookups and the cascade.
        migrationBuilder.CreateIndex(
            name: "IX_Supporters_ArticleId",
            table: "Supporters",
            column: "ArticleId");

        // Serves per-user supporter lookups and the check run on user deletion.
        migrationBuilder.CreateIndex(
            name: "IX_Supporters_UserId",
            table: "Supporters",
            column: "UserId");

        // No two users can share an Email value. Text comparison here is exact, so "A@x" and "a@x"
        // are treated as different values and both are accepted. Any number of users may have a
        // NULL Email.
        migrationBuilder.CreateIndex(
            name: "IX_Users_Email",
            table: "Users",
            column: "Email",
            unique: true);
    }
}
