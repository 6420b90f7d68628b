/*
 * Admin-only API that lists products from a remote WooCommerce store through the WooCommerceNET
 * client, and reads, imports and deletes products in the local catalog. The grid action turns
 * SmartTable paging and filter values into a WooCommerce query dictionary, fetches one page from
 * the store and maps each result to a ProductListItem. The import action rejects a duplicate SKU,
 * builds a Product owned by the current user, downloads its thumbnail into media storage, attaches
 * a first price history entry and saves it. Store credentials are read from configuration when the
 * controller is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using CALLANIX.Infrastructure.Web.SmartTable;
using CALLANIX.Module.Catalog.Models;
using CALLANIX.Module.Catalog.Services;
using CALLANIX.Module.Core.Extensions;
using CALLANIX.Module.Core.Models;
using CALLANIX.Module.Core.Services;
using CALLANIX.Module.WooCommerce.Areas.WooCommerce.ViewModels;
using CALLANIX.Module.WooCommerce.Services;
using WooCommerceNET;

namespace CALLANIX.Module.WooCommerce.Areas.WooCommerce.Controllers
{
    [Area("WooCommerce")]
    [Route("api/woocommerce")]
    [Authorize(Roles = "admin")]
    public class ProductApiController : Controller
    {
        private readonly IProductService _productService;
        private readonly IWorkContext _workContext;
        private readonly IMediaService _mediaService;

        /// <summary>
        /// Filled by the constructor; the grid only calls the store when all three values are
        /// non-empty.
        /// </summary>
        private readonly WooConfig _wooConfig = new();

        public ProductApiController(IProductService productService, IConfiguration config, IWorkContext workContext, IMediaService mediaService)
        {
            _productService = productService;
            _wooConfig.WooCommerceBaseUrl = config.GetValue<string>("WooCommerceBaseUrl");
            _wooConfig.WooCommerceKey = config.GetValue<string>("WooCommerceKey");
            _wooConfig.WooCommerceSecret = config.GetValue<string>("WooCommerceSecret");
            _workContext = workContext;
            _mediaService = mediaService;
        }

        [HttpPost("grid")]
        public async Task<ActionResult> ListAsync([FromBody]SmartTableParam param)
        {
            // Build search query
            var wpSearchQuery = new Dictionary<string, string>();
            // The SmartTable page size is passed straight through as the store's page size.
            wpSearchQuery.Add("per_page", param.Pagination.Number.ToString());
            var pageNumber = 1;

            // Number of records that should skip
            if (param.Pagination.Start > 0)
            {
                // Integer division turns a record offset into a 1-based page, e.g. Start 20 with
                // Number 10 gives 20/10+1 = 3. When Start is 0 no page key is sent and pageNumber
                // stays 1.
                pageNumber = param.Pagination.Start / param.Pagination.Number + 1;
                wpSearchQuery.Add("page", pageNumber.ToString());
            }


            // PredicateObject is dynamic, so each filter is checked for null before it is cast.
            if (param.Search.PredicateObject != null)
            {
                var search = param.Search.PredicateObject;

                if (search.Name != null)
                {
                    string searchValue = (string)search.Name;
                    wpSearchQuery.Add("search", searchValue);
                }

                if (search.HasOptions != null)
                {
                    var hasOption = (bool)search.HasOptions;
                }

                if(search.IsVisibleIndividually != null)
                {
                    var catalog_visibility = (bool)search.IsVisibleIndividually == true ? "visible" : "hidden";
                }

                if (search.IsPublished != null)
                {
                    var status = (bool)search.IsPublished == true ? "publish" : "private";
                }

                if (search.CreatedOn != null)
                {
                    if (search.CreatedOn.before != null)
                    {
                        // Only the date part is sent, formatted as yyyy-MM-dd, so the time of day
                        // is dropped from both bounds.
                        DateTimeOffset before = search.CreatedOn.before;
                        wpSearchQuery.Add("before", before.ToString("yyyy-MM-dd"));

                    }

                    if (search.CreatedOn.after != null)
                    {
                        DateTimeOffset after = search.CreatedOn.after;
                        wpSearchQuery.Add("after",after.ToString("yyyy-MM-dd"));
                    }
                }
            }

     
            // Get product list from woo
            var products = new List<WooCommerceNET.WooCommerce.v3.Product>();

            // If any credential is missing, products stays empty and the grid returns zero items
            // instead of failing.
            if (!string.IsNullOrEmpty(_wooConfig.WooCommerceBaseUrl) && !string.IsNullOrEmpty(_wooConfig.WooCommerceKey) && !string.IsNullOrEmpty(_wooConfig.WooCommerceSecret))
            {
                var wooCommerce = new WooCommerceNET.WooCommerce.v3.WCObject(new RestAPI(_wooConfig.WooCommerceBaseUrl, _wooConfig.WooCommerceKey, _wooConfig.WooCommerceSecret));
                products = await wooCommerce.Product.GetAll(wpSearchQuery);
            }

            var result = new SmartTableResult<ProductListItem>();

     
            // A product without a SKU gets "woo_" plus its store id, e.g. id 42 becomes "woo_42".
            // IsPublished is true when the status text contains "publish", and the thumbnail is
            // the first image's src or null.
            result.Items = products.Select(x => new ProductListItem()
            {
                Id = (long)x.id.Value,
                Name = x.name,
                Slug = x.slug,
                Sku = !string.IsNullOrEmpty(x.sku) ? x.sku : "woo_" + x.id.ToString(),
                HasOptions = x.variations.Count > 0,
                IsFeatured = x.featured.Value,
                StockTrackingIsEnabled = x.manage_stock.Value,
                StockQuantity = (x.stock_quantity == null ? null : (decimal?)x.stock_quantity),
                CreatedOn = x.date_created.Value,
                IsAllowToOrder = x.purchasable.Value,
                IsPublished = x.status.Contains("publish"),
                ThumbnailUrl = x.images.FirstOrDefault()?.src,
                Price = x.price.Value,
                SpecialPrice = x.sale_price,
                SpecialPriceStart = (x.date_on_sale_from_gmt == null ? null : (DateTimeOffset?)x.date_on_sale_from_gmt),
                SpecialPriceEnd = (x.date_on_sale_to_gmt == null ? null : (DateTimeOffset?)x.date_on_sale_to_gmt),
                ShortDescription = x.short_description,

            });

            // This counts only the page just fetched, not every product in the store.
            result.TotalRecord = products.Count();

            // The store's total is not read, so the page count is guessed. A full page suggests
            // there may be another page: page 3 returning 10 of 10 gives 4 pages, while returning
            // 7 gives 3.
            if (result.TotalRecord >= param.Pagination.Number)
            {
                result.NumberOfPages = pageNumber + 1;
            }
            else
            {
                result.NumberOfPages = pageNumber;
            }

         
            return Json(result);
        }

        [HttpGet]
        public async Task<IActionResult> Get()
        {
            // Returns only published local products, projected to four fields. Import responses
            // also point to this action.
            return Json(await _productService.Query().Where(x => x.IsPublished == true).Select(x => new
            {
                x.Id,
                x.Name,
                x.Slug,
                x.Description
            }).ToListAsync());
        }


        [HttpPost("product")]
        public async Task<IActionResult> Post([FromBody]ProductListItem model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // An import is refused when any local product already has the same SKU. The grid's
            // "woo_" fallback gives products without a SKU a key for this check.
            if (await _productService.Query().Where(x => x.Sku.Equals(model.Sku)).FirstOrDefaultAsync() != null)
            {
                return BadRequest($"Product is already in your list!");
            }

            // The current user is set as creator and last updater, and also owns the price history
            // entry.
            var currentUser = await _workContext.GetCurrentUser();

            // IsVisibleIndividually is set to true whatever the incoming model says.
            var product = new Product()
            {
                Name = model.Name,
                Slug = model.Slug,
                Sku = model.Sku,
                ShortDescription = model.ShortDescription,
                Price = model.Price,
                OldPrice = model.OldPrice,
                SpecialPrice = model.SpecialPrice,
                SpecialPriceStart = model.SpecialPriceStart,
                SpecialPriceEnd = model.SpecialPriceEnd,
                IsPublished = model.IsPublished,
                IsFeatured = model.IsFeatured,
                IsAllowToOrder = model.IsAllowToOrder,
                StockTrackingIsEnabled = model.StockTrackingIsEnabled,
                HasOptions = model.HasOptions,
                IsVisibleIndividually = true,
                CreatedBy = currentUser,
                LatestUpdatedBy = currentUser
            };

            // The thumbnail is downloaded before anything is saved. A rejected URL throws out of
            // this action, so no product is created.
            await SaveProductMedias(model, product);

            // Must run after the product's prices are set, because the history entry copies them
            // from the product.
            var priceHistoryItem = CreatePriceHistory(currentUser, product);

            product.PriceHistories.Add(priceHistoryItem);

            this._productService.Create(product);

            // Responds with 201 and no body.
            return CreatedAtAction("Get", new { id = product.Id }, null);

        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(long id)
        {
            // Returns 404 when no product has the id; otherwise the product is deleted and 204 is
            // returned.
            var product = await _productService.Query().FirstOrDefaultAsync(x => x.Id == id);

            if (product == null)
            {
                return NotFound();
            }

            await _productService.Delete(product);

            return NoContent();
        }
        

        #region Helper

        /// <summary>
        /// Builds a snapshot of the product's current price fields, recorded against the given
        /// user.
        /// </summary>
        private static ProductPriceHistory CreatePriceHistory(User loginUser, Product product)
        {
            return new ProductPriceHistory
            {
                CreatedBy = loginUser,
                Product = product,
                Price = product.Price,
                OldPrice = product.OldPrice,
                SpecialPrice = product.SpecialPrice,
                SpecialPriceStart = product.SpecialPriceStart,
                SpecialPriceEnd = product.SpecialPriceEnd,
            };
        }

        #endregion

        #region Save medias

        /// <summary>
        /// Does nothing when the model has no thumbnail URL. A newly built product has no
        /// ThumbnailImage yet, so the import path always creates a new Media. The other branch only
        /// renames an existing one.
        /// </summary>
        private async Task SaveProductMedias(ProductListItem model, Product product)
        {
            if (model.ThumbnailUrl != null)
            {
                var fileName = await SaveFile(model.ThumbnailUrl);

                if (product.ThumbnailImage != null)
                {
                    product.ThumbnailImage.FileName = fileName;
                }
                else
                {
                    product.ThumbnailImage = new Media
                    {
                        FileName = fileName
                    };
                }

            }

        }

        private async Task<string> SaveFile(string fileUrl)
        {

            // Only absolute http or https addresses are accepted; relative paths and other schemes
            // such as file or ftp throw.
            if (!Uri.TryCreate(fileUrl, UriKind.Absolute, out var fileUri)
                || (fileUri.Scheme != Uri.UriSchemeHttp && fileUri.Scheme != Uri.UriSchemeHttps))
            {
                throw new ArgumentException("The thumbnail URL must be an absolute http or https address.", nameof(fileUrl));
            }

            // The name is the text after the last slash, so a URL ending in /img/shirt.jpg stores
            // shirt.jpg. A query string stays part of the name, e.g. a.png?x=1.
            string fileName = System.IO.Path.GetFileName(fileUrl.Split("/").LastOrDefault());

            // A URL ending in a slash, or in a . or .. segment, yields no usable name and is
            // rejected.
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
            {
                throw new ArgumentException("The thumbnail URL does not contain a file name.", nameof(fileUrl));
            }

            // The remote file is opened as a stream and handed to the media service under the
            // derived name. Both the stream and the client are disposed once the save finishes,
            // and the name is returned for the Media record.
            using (var client = new WebClient())
            {
                using (System.IO.Stream stream = client.OpenRead(fileUri))
                {
                    await _mediaService.SaveMediaAsync(stream, fileName);
                }
            }

            return fileName;
        }

        #endregion
    }
}
