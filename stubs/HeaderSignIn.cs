// Stand-in for the sign-in service: signs the request in as the user named by header X-User, with the roles in X-Roles.
using System;
using System.Linq;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

public class HeaderSignIn(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        string userName = Request.Headers["X-User"];
        if (string.IsNullOrEmpty(userName))
        {
            return Task.FromResult(AuthenticateResult.NoResult());
        }

        var roles = Request.Headers["X-Roles"].ToString().Split(',', StringSplitOptions.TrimEntries);
        var identity = new ClaimsIdentity(roles.Select(x => new Claim(ClaimTypes.Role, x)).Append(new Claim(ClaimTypes.Name, userName)), Scheme.Name);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme.Name)));
    }
}
