using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace CALLANIX.WebHost.Migrations
{
    /// <inheritdoc />
    public partial class InitV1 : Migration
    {
    }
}
