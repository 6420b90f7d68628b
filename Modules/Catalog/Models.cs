/*
 * Plain entity classes for the catalog. A Product holds its current pricing and publishing flags
 * and points to its creator, its last editor and its thumbnail; each ProductPriceHistory records
 * one pricing snapshot of a product. EF Core maps the reference properties to the CreatedById,
 * LatestUpdatedById, ThumbnailImageId and ProductId columns that the migration creates.
 */
using System;
using System.Collections.Generic;
using CALLANIX.Module.Core.Models;

namespace CALLANIX.Module.Catalog.Models
{
    public class Product
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Slug { get; set; }
        public string Sku { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public decimal? OldPrice { get; set; }
        public decimal? SpecialPrice { get; set; }
        public DateTimeOffset? SpecialPriceStart { get; set; }
        public DateTimeOffset? SpecialPriceEnd { get; set; }
        public bool IsPublished { get; set; }
        public bool IsFeatured { get; set; }
        public bool IsAllowToOrder { get; set; }
        public bool StockTrackingIsEnabled { get; set; }
        public bool HasOptions { get; set; }
        public bool IsVisibleIndividually { get; set; }
        public User CreatedBy { get; set; }
        public User LatestUpdatedBy { get; set; }
        public Media ThumbnailImage { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new product can take history entries before it is saved;
        /// callers add to the list instead of replacing it.
        /// </summary>
        public IList<ProductPriceHistory> PriceHistories { get; protected set; } = new List<ProductPriceHistory>();
    }

    public class ProductPriceHistory
    {
        public long Id { get; set; }
        /// <summary>
        /// May be null, matching the nullable ProductId column.
        /// </summary>
        public Product Product { get; set; }
        public User CreatedBy { get; set; }
        public decimal Price { get; set; }
        public decimal? OldPrice { get; set; }
        public decimal? SpecialPrice { get; set; }
        public DateTimeOffset? SpecialPriceStart { get; set; }
        public DateTimeOffset? SpecialPriceEnd { get; set; }
    }
}
