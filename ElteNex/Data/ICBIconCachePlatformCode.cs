/*
 * Platform storage for a cache of icons and its index file. Icons are addressed by type, category
 * and name, and the index text is read and written as a whole string.
 */
using System.Threading.Tasks;

namespace ElteNex.Data
{
    public interface ICBIconCachePlatformCode
    {
        Task<string> ReadIcon(CBIconId id, CBIcon icon);
        Task<string> ReadIndexFile();
        Task<CBIcon> WriteIcon(CBIconId id, int size, string fileName, string imageAsBase64Str);
        Task<bool> WriteIndexFile(string indexFileContents);
    }

    public class CBIconId
    {
        public string Type { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
    }

    public class CBIcon
    {
        public bool Loaded { get; set; }
        public string FileName { get; set; }
        public int Size { get; set; }
    }
}
