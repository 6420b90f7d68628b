/*
 * Writes uploaded media into a user-content folder under the app's wwwroot; the folder path is
 * fixed from the host's content root when the service is built.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;

namespace CALLANIX.Module.Core.Services
{
    public interface IMediaService
    {
        Task SaveMediaAsync(Stream mediaBinaryStream, string fileName);
    }

    public class MediaService : IMediaService
    {
        private readonly string _folder;

        public MediaService(IWebHostEnvironment environment)
        {
            _folder = Path.Combine(environment.ContentRootPath, "wwwroot", "user-content");
        }

        public async Task SaveMediaAsync(Stream mediaBinaryStream, string fileName)
        {
            // Does nothing when the folder already exists and creates it on a fresh deployment.
            Directory.CreateDirectory(_folder);
            // File.Create replaces any file with the same name, so of two saves under one name
            // only the last content remains. The copy starts at the stream's current position, and
            // the caller keeps ownership of the input stream.
            using (var output = File.Create(Path.Combine(_folder, fileName)))
            {
                await mediaBinaryStream.CopyToAsync(output);
            }
        }
    }
}
