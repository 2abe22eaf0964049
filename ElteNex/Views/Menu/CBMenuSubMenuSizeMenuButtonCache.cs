using System.Collections.Generic;
using System.Linq;

namespace ElteNex.Views.Menu
{
    // The button images of one sub-menu at one button size, kept back to back in one file.
    public class CBMenuSubMenuSizeMenuButtonCache
    {
        readonly string subMenuId;
        public int Width { get; }
        public int Height { get; }
        public List<CBMenuSubMenuSizeMenuButtonCacheEntry> ButtonEntries { get; }
        public bool ButtonsAreLoaded { get; set; }
        public bool HasFile { get; set; }
        public bool NeedsToBeWritten { get; set; }

        public CBMenuSubMenuSizeMenuButtonCache(string subMenuId, int width, int height, int buttonCount)
        {
            this.subMenuId = subMenuId;
            Width = width;
            Height = height;
            // Every image is Width x Height ARGB ints, so each entry's place in the file is known before reading.
            ButtonEntries = Enumerable.Range(0, buttonCount).Select(i => new CBMenuSubMenuSizeMenuButtonCacheEntry
            {
                ImageDataLength = 4L * width * height,
                ImageDataOffset = 4L * width * height * i
            }).ToList();
        }

        public string GetFileName() => $"{subMenuId}_{Width}x{Height}_{ButtonEntries.Count}.sizecache";
    }

    public class CBMenuSubMenuSizeMenuButtonCacheEntry
    {
        public object ImageData { get; set; }
        public long ImageDataLength { get; set; }
        public long ImageDataOffset { get; set; }
        public bool IsLoaded { get; set; }
        public bool ImageDataChanged { get; set; }
    }
}
