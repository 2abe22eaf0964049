/*
 * Platform storage for one watermark image, kept together with an MD5 string and returned as a
 * pair.
 */
using System;
using System.Threading.Tasks;

namespace ElteNex.Data
{
    public interface ICBWatermarkPlatformCode
    {
        Task<bool> DeleteWatermarkImage();
        Task<bool> WriteWatermarkImage(string md5, byte[] imageBytes);
        Task<Tuple<string, byte[]>> ReadWatermarkImage();
    }
}
