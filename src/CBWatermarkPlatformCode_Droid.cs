/*
 * Stores one watermark image with its MD5 string in a single file, "watermarkFile", under the
 * Watermark folder of the app's personal directory. The file holds the MD5 text as UTF-16 bytes,
 * then two zero bytes, then the raw image bytes. ReadWatermarkImage finds the boundary by scanning
 * for a zero byte that follows a zero byte and returns both parts. Each write replaces the
 * previous watermark, and DeleteWatermarkImage removes it.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using Android.Content;
using Android.OS;
using ElteNex.Data;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.CBWatermarkPlatformCode_Droid))]
namespace ElteNex.Droid
{
    public class CBWatermarkPlatformCode_Droid : ICBWatermarkPlatformCode
    {

        private string GetWatermarkImageFolder(bool createIfNotExists = true)
        {
            var fileFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                                          "Watermark");
            if (createIfNotExists && !Directory.Exists(fileFolder))
            {
                Directory.CreateDirectory(fileFolder);
            }
            return fileFolder;
        }

        /// <summary>
        /// Returns true only when a file existed and was deleted; the folder is never created here.
        /// </summary>
        public async Task<bool> DeleteWatermarkImage()
        {
            var fileFolder = GetWatermarkImageFolder(false);
            if (fileFolder == null)
            {
                return false;
            }
            var filePath = Path.Combine(fileFolder, "watermarkFile");
            if (File.Exists(filePath))
            {
                await Task.Run(() =>
                {
                    File.Delete(filePath);
                });
                return true;
            }
            return false;
        }
      
        /// <summary>
        /// UnicodeEncoding here is little-endian UTF-16, and GetBytes adds no byte-order mark, so
        /// an MD5 of n ASCII characters becomes 2n bytes, each character followed by a zero.
        /// </summary>
        public async Task<bool> WriteWatermarkImage(string md5, byte[] imageBytes)
        {
            var fileFolder = GetWatermarkImageFolder(true);
            var filePath = Path.Combine(fileFolder, "watermarkFile");

            await Task.Run(() =>
            {
                FileStream opStream = File.Create(filePath);
                var writer = new BinaryWriter(opStream);
                // md5 bytes
                UnicodeEncoding uc = new UnicodeEncoding();
                var md5Bytes = uc.GetBytes(md5);
                writer.Write(md5Bytes, 0, md5Bytes.Length);
                // use a 0 byte as a separator with an extra 0 byte to act as a 
                // stop indicator for any UTF-16 single characters in the md5 string
                // which would inadvertently be read as end of md5 string
                writer.Write((byte)0);
                writer.Write((byte)0);
                // image bytes
                writer.Write(imageBytes, 0, imageBytes.Length);
                writer.Flush();
                writer.Close();
                opStream.Close();
            });
            return true;
        }

        /// <summary>
        /// Returns null when the file is missing or empty; otherwise it returns the MD5 string and
        /// the image bytes that follow the separator.
        /// </summary>
        public async Task<Tuple<string,byte[]>> ReadWatermarkImage()
        {
            var fileFolder = GetWatermarkImageFolder(false);
            if (fileFolder == null)
            {
                return null;
            }
            var filePath = Path.Combine(fileFolder, "watermarkFile");
            byte[] bytes = null;
            if (File.Exists(filePath))
            {
                string md5 = null;
                byte[] imageBytes = null;
                await Task.Run(() =>
                {
                    FileStream inStream = File.OpenRead(filePath);
                    long length = inStream.Length;
                    if (length > 0)
                    {
                        bytes = new byte[length];

                        var reader = new BinaryReader(inStream);
                        // examine the structure of the file
                        int md5Length = 0;
                        bool lastByteWasNull = false;
                        while (reader.BaseStream.Position != reader.BaseStream.Length)
                        {
                            int nextByte = reader.ReadByte();
                            if (nextByte == 0)
                            {
                                if (lastByteWasNull)
                                {
                                    break;
                                }
                                lastByteWasNull = true;
                            }
                            else
                            {
                                lastByteWasNull = false;
                            }
                            md5Length++;
                        }
                        var md5BytesCount = md5Length;
                        // The stream is rewound and the counted bytes are decoded as UTF-16. The
                        // image then starts two bytes further on, past the separator, and runs to
                        // the end of the file.
                        inStream.Seek(0, SeekOrigin.Begin);

                        var md5Bytes = reader.ReadBytes(md5BytesCount);
                        UnicodeEncoding uc = new UnicodeEncoding();
                        md5 = uc.GetString(md5Bytes, 0, md5BytesCount);                        

                        var imageBytesPosition = (long)(md5BytesCount + 2);
                        inStream.Seek(imageBytesPosition, SeekOrigin.Begin);
                        imageBytes = reader.ReadBytes((int)(length - imageBytesPosition));

                        reader.Close();
                    }
                    inStream.Close();

                    bytes = null;
                });
                if (md5 != null && imageBytes != null)
                {
                    return new Tuple<string, byte[]>(md5, imageBytes);
                }
            }
            return null;
        }
      
    }
}
