/*
 * Creates the initial PostgreSQL schema for users, media, products and their price histories, and
 * removes it again. Up builds the referenced tables before the tables whose foreign keys point at
 * them, and Down drops the referencing tables first, so each step only touches tables that exist.
 * Program and the test factory both apply it through Database.Migrate.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace CALLANIX.WebHost.Migrations
{
    /// <inheritdoc />
    public partial class InitV1 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Ids are identity by default, so PostgreSQL generates a value when none is given but
            // still accepts an explicit one.
            migrationBuilder.CreateTable("Users", table => new
            {
                Id = table.Column<long>().Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                UserName = table.Column<string>(nullable: true)
            },
            constraints: table => table.PrimaryKey("PK_Users", x => x.Id));

            // No DbSet exposes Media; the table exists because Product.ThumbnailImage maps to it.
            migrationBuilder.CreateTable("Media", table => new
            {
                Id = table.Column<long>().Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                FileName = table.Column<string>(nullable: true)
            },
            constraints: table => table.PrimaryKey("PK_Media", x => x.Id));

            // Each column mirrors a Product property: nullable decimals and dates become nullable
            // columns, while Price and the flags are required, so a Product saved without them
            // stores 0 or false.
            migrationBuilder.CreateTable("Products", table => new
            {
                Id = table.Column<long>().Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                Name = table.Column<string>(nullable: true),
                Slug = table.Column<string>(nullable: true),
                Sku = table.Column<string>(nullable: true),
                ShortDescription = table.Column<string>(nullable: true),
                Description = table.Column<string>(nullable: true),
                Price = table.Column<decimal>(),
                OldPrice = table.Column<decimal>(nullable: true),
                SpecialPrice = table.Column<decimal>(nullable: true),
                SpecialPriceStart = table.Column<DateTimeOffset>(nullable: true),
                SpecialPriceEnd = table.Column<DateTimeOffset>(nullable: true),
                IsPublished = table.Column<bool>(),
                IsFeatured = table.Column<bool>(),
                IsAllowToOrder = table.Column<bool>(),
                StockTrackingIsEnabled = table.Column<bool>(),
                HasOptions = table.Column<bool>(),
                IsVisibleIndividually = table.Column<bool>(),
                CreatedById = table.Column<long>(nullable: true),
                LatestUpdatedById = table.Column<long>(nullable: true),
                ThumbnailImageId = table.Column<long>(nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Products", x => x.Id);
                // These foreign keys pass no onDelete, so the migration builder's default of no
                // action applies, and the database refuses to delete a user or media row that a
                // product still references.
                table.ForeignKey("FK_Products_Users_CreatedById", x => x.CreatedById, "Users", "Id");
                table.ForeignKey("FK_Products_Users_LatestUpdatedById", x => x.LatestUpdatedById, "Users", "Id");
                table.ForeignKey("FK_Products_Media_ThumbnailImageId", x => x.ThumbnailImageId, "Media", "Id");
            });

            migrationBuilder.CreateTable("ProductPriceHistories", table => new
            {
                Id = table.Column<long>().Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                ProductId = table.Column<long>(nullable: true),
                CreatedById = table.Column<long>(nullable: true),
                Price = table.Column<decimal>(),
                OldPrice = table.Column<decimal>(nullable: true),
                SpecialPrice = table.Column<decimal>(nullable: true),
                SpecialPriceStart = table.Column<DateTimeOffset>(nullable: true),
                SpecialPriceEnd = table.Column<DateTimeOffset>(nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_ProductPriceHistories", x => x.Id);
                // Only this key cascades, matching OnModelCreating: deleting a product deletes its
                // history rows. ProductId is nullable, so a history row without a product is still
                // allowed.
                table.ForeignKey("FK_ProductPriceHistories_Products_ProductId", x => x.ProductId, "Products", "Id", onDelete: ReferentialAction.Cascade);
                table.ForeignKey("FK_ProductPriceHistories_Users_CreatedById", x => x.CreatedById, "Users", "Id");
            });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Histories go first and Users last, because dropping a table that another table still
            // references by foreign key would fail.
            migrationBuilder.DropTable("ProductPriceHistories");
            migrationBuilder.DropTable("Products");
            migrationBuilder.DropTable("Media");
            migrationBuilder.DropTable("Users");
        }
    }
}
