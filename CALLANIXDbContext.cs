/*
 * Maps the catalog and user models to the database with Entity Framework Core; Program registers
 * it once per request with Npgsql, and the services and tests read and write through it.
 */
using Microsoft.EntityFrameworkCore;
using CALLANIX.Module.Catalog.Models;
using CALLANIX.Module.Core.Models;

namespace CALLANIX.WebHost
{
    public class CALLANIXDbContext : DbContext
    {
        public CALLANIXDbContext(DbContextOptions<CALLANIXDbContext> options) : base(options)
        {
        }

        public DbSet<User> Users { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<ProductPriceHistory> ProductPriceHistories { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Cascade means removing a Product also removes its ProductPriceHistories rows, which
            // ProductService.Delete relies on; the migration puts the same rule on the foreign
            // key.
            modelBuilder.Entity<Product>().HasMany(x => x.PriceHistories).WithOne(x => x.Product).OnDelete(DeleteBehavior.Cascade);
        }
    }
}
