// Stand-in for the WooCommerceNET package, which no registry here serves: only what the controller calls.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;

namespace WooCommerceNET
{
    public class RestAPI(string url, string key, string secret)
    {
        public string Url { get; } = url;
        public string Key { get; } = key;
        public string Secret { get; } = secret;
    }
}

namespace WooCommerceNET.WooCommerce.v3
{
    public class WCObject(RestAPI api)
    {
        /// <summary>
        /// Only the product endpoint is exposed here, while the package's WCObject also offers
        /// orders, customers and other endpoints.
        /// </summary>
        public WCProducts Product { get; } = new WCProducts(api);
    }

    public class WCProducts(RestAPI api)
    {
        private static readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// GetAll is the only product call in this stub, and a null parms throws when the
        /// dictionary is copied.
        /// </summary>
        public async Task<List<Product>> GetAll(Dictionary<string, string> parms)
        {
            var query = new Dictionary<string, string>(parms) { ["consumer_key"] = api.Key, ["consumer_secret"] = api.Secret };
            var response = await _client.GetAsync(QueryHelpers.AddQueryString(api.Url + "products", query));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<List<Product>>(await response.Content.ReadAsStringAsync());
        }
    }

    public class Product
    {
        public ulong? id { get; set; }
        public string name { get; set; }
        public string slug { get; set; }
        public string sku { get; set; }
        public string status { get; set; }
        public string short_description { get; set; }
        public decimal? price { get; set; }
        public decimal? sale_price { get; set; }
        public DateTime? date_created { get; set; }
        public DateTime? date_on_sale_from_gmt { get; set; }
        public DateTime? date_on_sale_to_gmt { get; set; }
        public bool? featured { get; set; }
        public bool? manage_stock { get; set; }
        public bool? purchasable { get; set; }
        public int? stock_quantity { get; set; }
        public List<ulong> variations { get; set; }
        public List<ProductImage> images { get; set; }
    }

    public class ProductImage
    {
        public string src { get; set; }
    }
}
