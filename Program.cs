/*
 * Wires up the web host: a scoped PostgreSQL DbContext with the services built on it, header-based
 * authentication, and controllers that serialize through Newtonsoft.Json. Pending migrations are
 * applied before the app starts serving, so requests never meet an outdated schema.
 */
using CALLANIX.Module.Catalog.Services;
using CALLANIX.Module.Core.Extensions;
using CALLANIX.Module.Core.Services;
using CALLANIX.WebHost;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
// The test factory replaces this connection string through the
// ConnectionStrings__DefaultConnection environment variable.
builder.Services.AddDbContext<CALLANIXDbContext>(o => o.UseNpgsql(builder.Configuration.GetConnectionString("DefaultConnection")));
builder.Services.AddScoped<IProductService, ProductService>();
builder.Services.AddScoped<IMediaService, MediaService>();
builder.Services.AddScoped<IWorkContext, WorkContext>();
// WorkContext needs this to reach the current request's user.
builder.Services.AddHttpContextAccessor();
// Header is both the default scheme and the name HeaderSignIn is registered under, so it
// authenticates every request without the scheme being named.
builder.Services.AddAuthentication("Header").AddScheme<AuthenticationSchemeOptions, HeaderSignIn>("Header", null);
builder.Services.AddControllers().AddNewtonsoftJson();

var app = builder.Build();
// The DbContext is registered per scope, so a temporary scope is opened to resolve it outside a
// request.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<CALLANIXDbContext>().Database.Migrate();
}
// Authentication must run before authorization so that role checks see the signed-in user.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();
