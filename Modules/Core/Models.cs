/*
 * Minimal records: a user is known only by name and a media row only by its stored file name.
 */
namespace CALLANIX.Module.Core.Models
{
    public class User
    {
        public long Id { get; set; }
        public string UserName { get; set; }
    }

    public class Media
    {
        public long Id { get; set; }
        public string FileName { get; set; }
    }
}
