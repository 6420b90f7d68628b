using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace CALLANIX.WebHost.Migrations
{
    [DbContext(typeof(CALLANIXDbContext))]
    [Migration("20260801000000_InitV1")]
    partial class InitV1
    {
    }
}
