/*
 * Finds the User entity for whoever signed in on the current request by taking the name from the
 * request principal and looking it up in the database.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using CALLANIX.Module.Core.Models;
using CALLANIX.WebHost;

namespace CALLANIX.Module.Core.Extensions
{
    public interface IWorkContext
    {
        Task<User> GetCurrentUser();
    }

    public class WorkContext : IWorkContext
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly CALLANIXDbContext _dbContext;

        public WorkContext(IHttpContextAccessor httpContextAccessor, CALLANIXDbContext dbContext)
        {
            _httpContextAccessor = httpContextAccessor;
            _dbContext = dbContext;
        }

        public async Task<User> GetCurrentUser()
        {
            // Needs an active request; the name comes from the Name claim set by the
            // authentication handler.
            var userName = _httpContextAccessor.HttpContext.User.Identity.Name;
            // When no row matches, a new User with Id zero is returned unsaved; it gets a row only
            // when it is attached to something that is later saved, and each call before that
            // creates another instance. If several rows share the name, the first the database
            // returns wins.
            return await _dbContext.Users.FirstOrDefaultAsync(x => x.UserName == userName) ?? new User { UserName = userName };
        }
    }
}
