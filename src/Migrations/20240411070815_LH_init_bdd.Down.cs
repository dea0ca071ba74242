/*
 * Reverts this migration's schema by dropping twelve tables in a fixed order. EF Core runs this
 * method when the database is rolled back past this migration.
 */
#region

using Microsoft.EntityFrameworkCore.Migrations;

#endregion

namespace Com.Brimedor.Migrations;

public partial class LH_init_bdd : Migration
{
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(
            "AnnotationItems");

        migrationBuilder.DropTable(
            "Comments");

        migrationBuilder.DropTable(
            "Contributors");

        migrationBuilder.DropTable(
            "Documents");

        migrationBuilder.DropTable(
            "Followers");

        migrationBuilder.DropTable(
            "Notifications");

        migrationBuilder.DropTable(
            "ScheduledMails");

        migrationBuilder.DropTable(
            "Supporters");

        // Annotations, Articles, Themes and Users are dropped after the tables listed before them.
        // If an earlier table holds a foreign key to one of them, changing this order would make
        // the drop fail.
        migrationBuilder.DropTable(
            "Annotations");

        migrationBuilder.DropTable(
            "Articles");

        migrationBuilder.DropTable(
            "Themes");

        migrationBuilder.DropTable(
            "Users");
    }
}
