/*
 * Replaces the plain index on Annotations.AnnotationText with a PostgreSQL hash index under the
 * same name, and Down puts the plain B-tree index back. The old index must be dropped first
 * because both indexes share one name. A hash index answers only equality lookups, such as finding
 * an annotation by its exact text, not range or prefix searches.
 */
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Com.Brimedor.Migrations;

/// <inheritdoc />
[DbContext(typeof(BrimedorContext))]
[Migration("20261211220000_LH_annotation_text_hash_index")]
public partial class LH_annotation_text_hash_index : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropIndex(
            name: "IX_Annotations_AnnotationText",
            table: "Annotations");

        // a hash index keeps only the text's hash: a B-tree entry refuses a long text
        migrationBuilder.CreateIndex(
            name: "IX_Annotations_AnnotationText",
            table: "Annotations",
            column: "AnnotationText")
            .Annotation("Npgsql:IndexMethod", "hash");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropIndex(
            name: "IX_Annotations_AnnotationText",
            table: "Annotations");

        migrationBuilder.CreateIndex(
            name: "IX_Annotations_AnnotationText",
            table: "Annotations",
            column: "AnnotationText");
    }
}
