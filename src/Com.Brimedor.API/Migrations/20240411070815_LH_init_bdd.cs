using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Com.Brimedor.Migrations;

/// <inheritdoc />
[DbContext(typeof(BrimedorContext))]
[Migration("20240411070815_LH_init_bdd")]
public partial class LH_init_bdd : Migration
{
}
