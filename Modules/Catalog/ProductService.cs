/*
 * Thin product data access over the shared DbContext: Query hands back the table for callers to
 * filter and page, and Create and Delete each save at once. Because the context is scoped, all
 * three share one change tracker within a request.
 */
using System.Linq;
using System.Threading.Tasks;
using CALLANIX.Module.Catalog.Models;
using CALLANIX.WebHost;

namespace CALLANIX.Module.Catalog.Services
{
    public interface IProductService
    {
        IQueryable<Product> Query();
        void Create(Product product);
        Task Delete(Product product);
    }

    public class ProductService : IProductService
    {
        private readonly CALLANIXDbContext _dbContext;

        public ProductService(CALLANIXDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public IQueryable<Product> Query()
        {
            // Returns an unfiltered, deferred query that runs only when the caller enumerates it,
            // and it includes unpublished products.
            return _dbContext.Products;
        }

        public void Create(Product product)
        {
            // Adding also picks up untracked objects reachable from the product, so a User from
            // WorkContext whose Id is still zero is inserted here along with it.
            _dbContext.Products.Add(product);
            // Saves synchronously, so product.Id holds the generated key when Create returns.
            _dbContext.SaveChanges();
        }

        public async Task Delete(Product product)
        {
            // Remove marks the product as deleted, attaching it first if it is untracked; when
            // saved, the cascade rule deletes its price histories too.
            _dbContext.Products.Remove(product);
            await _dbContext.SaveChangesAsync();
        }
    }
}
