// Stand-in for Xam.Plugin.Media (Plugin.Media): the photo picker asks the phone's user for a file path
// through the question hook; an empty answer cancels (no file).
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Stubs;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new();
    }

    public class MediaImplementation
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            var path = PhoneHost.Ask("Pick a photo (file path, empty line cancels)").Trim();
            return Task.FromResult(path == "" ? null : new MediaFile(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Full }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public bool SaveMetaData { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;
        public string Path { get; }
    }
}
