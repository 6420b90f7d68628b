/*
 * Flat view of one store product, used for the grid and for import requests; the tests read its
 * sku and name as JSON and post a whole item back to create a Product.
 */
using System;

namespace CALLANIX.Module.WooCommerce.Areas.WooCommerce.ViewModels
{
    public class ProductListItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Slug { get; set; }
        public string Sku { get; set; }
        public string ShortDescription { get; set; }
        /// <summary>
        /// Holds a web address, not a Media id; the import tests expect the image it points to to
        /// be saved as a file.
        /// </summary>
        public string ThumbnailUrl { get; set; }
        public decimal Price { get; set; }
        public decimal? OldPrice { get; set; }
        public decimal? SpecialPrice { get; set; }
        public DateTimeOffset? SpecialPriceStart { get; set; }
        public DateTimeOffset? SpecialPriceEnd { get; set; }
        /// <summary>
        /// StockQuantity and CreatedOn have no counterpart in Product or in the Products table.
        /// </summary>
        public decimal? StockQuantity { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
        public bool HasOptions { get; set; }
        public bool IsFeatured { get; set; }
        public bool StockTrackingIsEnabled { get; set; }
        public bool IsAllowToOrder { get; set; }
        public bool IsPublished { get; set; }
    }
}
