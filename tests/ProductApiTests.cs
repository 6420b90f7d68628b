/*
 * Integration tests that start the whole app against a local PostgreSQL test database and call the
 * product API over HTTP as a user signed in by headers. ApiFactory rebuilds the database once for
 * the test class and gives direct DbContext access for seeding and checks. The tests share that
 * database and the store data the grid reads, and they cover listing, paging and searching the
 * store, importing, deleting, and role checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CALLANIX.Module.Catalog.Models;
using CALLANIX.WebHost;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

public class ApiFactory : WebApplicationFactory<Program>
{
    public ApiFactory()
    {
        // Set before the host is built, so configuration uses it in place of the app's own
        // connection string.
        Environment.SetEnvironmentVariable("ConnectionStrings__DefaultConnection", "Host=localhost;Username=postgres;Password=postgres;Database=callanix_test");
        // The first Db call builds the host, whose startup already migrates; deleting and then
        // migrating again leaves an empty schema for this run.
        Db(db => db.Database.EnsureDeleted());
        // Returns 0 only because Db needs a result.
        Db(db => { db.Database.Migrate(); return 0; });
    }

    /// <summary>
    /// Each call gets its own scope and context, disposed afterwards, so seeded data is saved
    /// before requests read it and any entities returned are detached.
    /// </summary>
    public T Db<T>(Func<CALLANIXDbContext, T> use)
    {
        using var scope = Services.CreateScope();
        return use(scope.ServiceProvider.GetRequiredService<CALLANIXDbContext>());
    }
}

public class ProductApiTests(ApiFactory factory) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// One client signed in with the admin role serves most tests.
    /// </summary>
    private readonly HttpClient _client = SignIn(factory, "admin");

    private static HttpClient SignIn(WebApplicationFactory<Program> app, string roles)
    {
        var client = app.CreateClient();
        // Every client signs in as alice, whom ImportSavesProductOnce expects as the product's
        // creator.
        client.DefaultRequestHeaders.Add("X-User", "alice");
        client.DefaultRequestHeaders.Add("X-Roles", roles);
        return client;
    }

    private static Task<HttpResponseMessage> Post(HttpClient client, string url, object body)
    {
        // body.ToString() turns a JToken or a relaxed JSON string into the request text;
        // Newtonsoft.Json accepts the single quotes and bare property names the tests use.
        return client.PostAsync("api/woocommerce/" + url, new StringContent(body.ToString(), null, "application/json"));
    }

    private static async Task<JObject> Grid(HttpClient client, int start, string predicate = "{}")
    {
        // For start 2 and no predicate the body is
        // {pagination:{start:2,number:2},search:{predicateObject:{}}}, which asks for rows three
        // and four.
        var response = await Post(client, "grid", $"{{pagination:{{start:{start},number:2}},search:{{predicateObject:{predicate}}}}}");
        return JObject.Parse(await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ListAnswersOnlyPublishedProducts()
    {
        // Seeds one published and one unpublished product; only the published one may appear in
        // the list.
        factory.Db(db => { db.AddRange(new Product { Name = "Shown", IsPublished = true }, new Product { Name = "Hidden" }); return db.SaveChanges(); });
        var list = await _client.GetStringAsync("api/woocommerce");
        Assert.Contains("Shown", list);
        Assert.DoesNotContain("Hidden", list);
    }

    [Fact]
    public async Task GridPagesAndSearchesTheStore()
    {
        var first = await Grid(_client, 0);
        var second = await Grid(_client, 2);
        // Two pages of two rows return three SKUs in store order, so the second page holds only
        // one.
        Assert.Equal(new[] { "MUG-BLUE", "woo_32", "MUG-GREEN" }, first["items"].Concat(second["items"]).Select(x => (string)x["sku"]));
        // Three rows at two per page make two pages, and both pages report that count.
        Assert.Equal(new[] { 2, 2 }, new[] { (int)first["numberOfPages"], (int)second["numberOfPages"] });
        // A Name filter of MUG keeps the two items whose names end in Mug.
        Assert.Equal(2, (await Grid(_client, 0, "{Name:'MUG'}"))["items"].Count(x => x["name"].ToString().EndsWith("Mug")));
        // A one-month CreatedOn window leaves exactly one product.
        Assert.Equal("Red Scarf", (await Grid(_client, 0, "{CreatedOn:{after:'2026-02-01',before:'2026-03-01'}}"))["items"].Single()["name"]);
        // With an empty store base URL the grid returns an empty page instead of an error.
        Assert.Empty((await Grid(SignIn(factory.WithWebHostBuilder(b => b.UseSetting("WooCommerceBaseUrl", "")), "admin"), 0))["items"]);
    }

    [Fact]
    public async Task ImportSavesProductOnce()
    {
        // Posts the first store item back unchanged as an import.
        var item = (await Grid(_client, 0))["items"][0];
        Assert.Equal(201, (int)(await Post(_client, "product", item)).StatusCode);
        var product = factory.Db(db => db.Products.Include(x => x.PriceHistories).Include(x => x.ThumbnailImage).Include(x => x.CreatedBy).Single(x => x.Sku == "MUG-BLUE"));
        // The import records one price history entry with the imported price.
        Assert.Equal(19.99m, product.PriceHistories.Single().Price);
        Assert.Equal("alice", product.CreatedBy.UserName);
        // The thumbnail was saved into the user-content folder that MediaService writes to.
        Assert.True(File.Exists(factory.Services.GetRequiredService<IWebHostEnvironment>().ContentRootPath + "/wwwroot/user-content/" + product.ThumbnailImage.FileName));
        // Importing the same item again is refused with a message instead of creating a second
        // product.
        Assert.Equal("Product is already in your list!", await (await Post(_client, "product", item)).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ImportRefusesBadThumbnailOrBody()
    {
        // A file URL or a local address as thumbnail ends in 500, and a non-numeric price fails
        // model binding with 400.
        Assert.Equal(500, (int)(await Post(_client, "product", "{sku:'bad',thumbnailUrl:'file:///etc/hostname'}")).StatusCode);
        Assert.Equal(500, (int)(await Post(_client, "product", "{sku:'bad',thumbnailUrl:'http://localhost:8081/'}")).StatusCode);
        Assert.Equal(400, (int)(await Post(_client, "product", "{sku:'bad',price:'abc'}")).StatusCode);
        // None of the refused requests leaves a product with sku bad behind.
        Assert.False(factory.Db(db => db.Products.Any(x => x.Sku == "bad")));
    }

    [Fact]
    public async Task DeleteRemovesProductWithHistories()
    {
        // The product gets one history row, so the delete has to cascade.
        var product = new Product();
        product.PriceHistories.Add(new ProductPriceHistory());
        factory.Db(db => { db.Add(product); return db.SaveChanges(); });
        // The first delete returns 204; repeating it finds nothing and returns 404.
        Assert.Equal(204, (int)(await _client.DeleteAsync($"api/woocommerce/{product.Id}")).StatusCode);
        Assert.Equal(404, (int)(await _client.DeleteAsync($"api/woocommerce/{product.Id}")).StatusCode);
    }

    [Fact]
    public async Task ApiNeedsSignedInAdmin()
    {
        // Without headers the handler returns no result, giving 401; role staff is signed in but
        // lacks admin, giving 403.
        Assert.Equal(401, (int)(await factory.CreateClient().GetAsync("api/woocommerce")).StatusCode);
        Assert.Equal(403, (int)(await SignIn(factory, "staff").GetAsync("api/woocommerce")).StatusCode);
    }
}
