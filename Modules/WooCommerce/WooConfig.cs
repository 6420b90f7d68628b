/*
 * Holds the connection settings for the store's REST API: base URL, key and secret.
 */
namespace CALLANIX.Module.WooCommerce.Services
{
    public class WooConfig
    {
        public string WooCommerceBaseUrl { get; set; }
        public string WooCommerceKey { get; set; }
        public string WooCommerceSecret { get; set; }
    }
}
