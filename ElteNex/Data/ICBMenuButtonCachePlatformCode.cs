/*
 * Platform storage behind the menu button cache: an index file, per-file button and sub-menu
 * images, and per-size caches that are read, written or removed whole.
 */
using System.Threading.Tasks;
using ElteNex.Views.Menu;
using SkiaSharp;

namespace ElteNex.Data
{
    public interface ICBMenuButtonCachePlatformCode
    {
        Task<string> ReadIndexFile();
        Task<bool> WriteIndexFile(string indexFileContents);
        /// <summary>
        /// Button images pass as object, so their form is up to the platform. Sub-menu images are
        /// SkiaSharp SKData.
        /// </summary>
        Task<bool> WriteButtonImage(object imageData, string fileName);
        Task<object> ReadButtonImage(string fileName);
        Task<bool> RemoveButtonImage(string fileName);
        Task<bool> WriteSubMenuImage(SKData imageData, string fileName);
        Task<SKData> ReadSubMenuImage(string fileName);
        Task<bool> RemoveSubMenuImage(string fileName);
        Task<bool> RemoveSizeCache(CBMenuSubMenuSizeMenuButtonCache sizeCache);
        Task<bool> ReadSizeCache(CBMenuSubMenuSizeMenuButtonCache sizeCache);
        Task<bool> WriteSizeCache(CBMenuSubMenuSizeMenuButtonCache sizeCache);
        bool IsImageDataInts();
    }
}
