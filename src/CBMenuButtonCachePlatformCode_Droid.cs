/*
 * Persists menu button images, a text index file and submenu images as files under the app's
 * personal folder, doing most file work on a worker thread through Task.Run. Button images, size
 * caches and "index.xml" live in "MenuButtonImages", while submenu images, held as SkiaSharp
 * SKData, live in "SubMenuImages". Button image data is an int[] written by BinaryWriter as
 * consecutive 4-byte integers, so reading back divides the file length by four. A size cache packs
 * the images of all its button entries into one file and reads them back in the same entry order,
 * using the byte length stored on each entry.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using Android.Content;
using Android.OS;
using ElteNex.Data;
using ElteNex.Views.Menu;
using SkiaSharp;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.CBMenuButtonCachePlatformCode_Droid))]
namespace ElteNex.Droid
{
    public class CBMenuButtonCachePlatformCode_Droid : ICBMenuButtonCachePlatformCode
    {
        private string GetSubFolder(string parentFolder, string subFolderName, bool createIfNotExists = true)
        {
            var subFolder = Path.Combine(parentFolder, subFolderName);
            if (createIfNotExists && !Directory.Exists(subFolder))
            {
                Directory.CreateDirectory(subFolder);
            }
            return subFolder;
        }

        /// <summary>
        /// With createIfNotExists false the path is still returned even when the folder is absent,
        /// so a caller that must not create it checks Directory.Exists itself, as ReadIndexFile
        /// does.
        /// </summary>
        private string GetFolder(bool createIfNotExists = true)
        {
            var sizeFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "MenuButtonImages");
            if (createIfNotExists && !Directory.Exists(sizeFolder))
            {
                Directory.CreateDirectory(sizeFolder);
            }
            return sizeFolder;
        }

        private string GetSubMenuImageFolder(bool createIfNotExists = true)
        {
            var subMenuFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "SubMenuImages");
            if (createIfNotExists && !Directory.Exists(subMenuFolder))
            {
                Directory.CreateDirectory(subMenuFolder);
            }
            return subMenuFolder;
        }

        /// <summary>
        /// Returns null, without creating the folder, when either the button folder or index.xml is
        /// missing; otherwise the whole file text is read on a worker thread.
        /// </summary>
        public async Task<string> ReadIndexFile()
        {
            var previousButtonsFolder = GetFolder(false);
            if (!Directory.Exists(previousButtonsFolder))
            {
                return null;
            }
            var indexFilePath = Path.Combine(previousButtonsFolder, "index.xml");
            if (!File.Exists(indexFilePath))
            {
                return null;
            }
            String contents = null;
            await Task.Run(() =>
            {
                contents = File.ReadAllText(indexFilePath);
            });
            return contents;
        }

        /// <summary>
        /// Creates the button folder if needed and replaces any existing index.xml with the given
        /// text; the result is true once the write finishes, and IO failures surface as exceptions
        /// from the awaited task.
        /// </summary>
        public async Task<bool> WriteIndexFile(string indexFileContents)
        {
            var previousButtonsFolder = GetFolder(true);
            var indexFilePath = Path.Combine(previousButtonsFolder, "index.xml");

            await Task.Run(() =>
            {
                File.WriteAllText(indexFilePath, indexFileContents);
            });
            return true;
        }

        /// <summary>
        /// imageData must be an int[], or the cast throws inside the task. File.Create truncates an
        /// existing file, so rewriting the same name leaves no old bytes behind. Example: a
        /// 100-element array gives a 400-byte file.
        /// </summary>
        public async Task<bool> WriteButtonImage(Object imageData, string fileName)
        {
            var previousButtonsFolder = GetFolder(true);
            var filePath = Path.Combine(previousButtonsFolder, fileName);

            await Task.Run(() =>
            {
                int[] ints = (int[])imageData;
                FileStream opStream = File.Create(filePath);
                var writer = new BinaryWriter(opStream);
                var len = ints.Length;
                for (long i = 0; i < len; i++)
                {
                    writer.Write(ints[i]);
                }
                writer.Flush();
                writer.Close();
                opStream.Close();               
            });
            return true;
        }

        /// <summary>
        /// Returns null when the file is missing or empty. Otherwise the array gets one slot per
        /// four bytes, and Int32 values are read until the stream position reaches the end,
        /// reversing WriteButtonImage. For example, a 400-byte file yields 100 ints.
        /// </summary>
        public async Task<Object> ReadButtonImage(string fileName)
        {
            var previousButtonsFolder = GetFolder(true);
            var filePath = Path.Combine(previousButtonsFolder, fileName);
            int[] ints = null;
            if (File.Exists(filePath))
            {
                await Task.Run(() =>
                {
                    
                    FileStream inStream = new FileStream(filePath, FileMode.Open, System.Security.AccessControl.FileSystemRights.Read, FileShare.Read, 4096, FileOptions.SequentialScan);
                    long length = inStream.Length;
                    if (length > 0)
                    {
                        ints = new int[length / 4];
                        var reader = new BinaryReader(inStream);
                        long i = 0;
                        var stream = reader.BaseStream;
                        var streamLength = stream.Length;
                        while (stream.Position != streamLength)
                        {
                            ints[i++] = reader.ReadInt32();
                        }
                        reader.Close();
                    }
                    inStream.Close();
                });
            }
            return ints;
        }

        /// <summary>
        /// A missing file is skipped, so deleting the same name twice does nothing the second time.
        /// </summary>
        public async Task<bool> RemoveButtonImage(string fileName)
        {
            var previousButtonsFolder = GetFolder(true);
            var filePath = Path.Combine(previousButtonsFolder, fileName);
            if (File.Exists(filePath))
            {
                await Task.Run(() =>
                {
                    File.Delete(filePath);
                });
            }
            return false;
        }

        /// <summary>
        /// The main copy is written on the calling thread, not inside Task.Run, and File.Create
        /// truncates any earlier image of the same name.
        /// </summary>
        public async Task<bool> WriteSubMenuImage(SKData imageData, string fileName)
        {
            var folder = GetSubMenuImageFolder(true);
            var filePath = Path.Combine(folder, fileName);
            FileStream opStream = File.Create(filePath);
            imageData.SaveTo(opStream);
            await opStream.FlushAsync();
            opStream.Close();

            // After the copy in the app folder, a second copy goes to the "cbappsdebugfiles"
            // folder on external storage. The permission check runs before that folder is created.
            // Without permission or storage the debug copy is skipped: the image is already saved.
            try
            {
                var sdCard = Android.OS.Environment.ExternalStorageDirectory.Path;
                var cbPath = System.IO.Path.Combine(sdCard, "cbappsdebugfiles");
                var fullFileName = System.IO.Path.Combine(cbPath, fileName);
                await GetReadWritePermissionsAsync();
                if (!Directory.Exists(cbPath))
                {
                    Directory.CreateDirectory(cbPath);
                }
                StreamWriter sw = new StreamWriter(fullFileName);
                imageData.SaveTo(sw.BaseStream);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
            }

            return true;
        }

        /// <summary>
        /// Returns null when the file is missing; otherwise it builds an SKData from the opened
        /// file stream and then closes the stream.
        /// </summary>
        public async Task<SKData> ReadSubMenuImage(string fileName)
        {
            var folder = GetSubMenuImageFolder(true);
            var filePath = Path.Combine(folder, fileName);
            SKData skData = null;
            if (File.Exists(filePath))
            {
                await Task.Run(() =>
                {   
                    FileStream inStream = File.OpenRead(filePath);                             
                    skData = SKData.Create(inStream);
                    inStream.Close();
                });
            }
            return skData;
        }

        public async Task<bool> RemoveSubMenuImage(string fileName)
        {
            var folder = GetSubMenuImageFolder(true);
            var filePath = Path.Combine(folder, fileName);
            if (File.Exists(filePath))
            {
                await Task.Run(() =>
                {
                    File.Delete(filePath);
                });
            }
            return false;
        }

        /// <summary>
        /// Deletes the single file that holds all images of sizeCache, named by GetFileName; a
        /// missing file is skipped.
        /// </summary>
        public async Task<bool> RemoveSizeCache(CBMenuSubMenuSizeMenuButtonCache sizeCache)
        {
            var folder = GetFolder(true);
            var filePath = Path.Combine(folder, sizeCache.GetFileName());
            if (File.Exists(filePath))
            {
                await Task.Run(() =>
                {
                    File.Delete(filePath);
                });
            }
            return false;
        }

        /// <summary>
        /// Reads back the layout WriteSizeCache produced. Entries are taken in ButtonEntries order,
        /// and each one consumes ImageDataLength bytes from the current position, so
        /// ImageDataOffset is not consulted and both order and lengths must already match the file.
        /// Example: entries of 12 and 8 bytes get 3 ints and 2 ints from a 20-byte file. Each entry
        /// is then marked loaded and unchanged. A missing file returns false and leaves the entries
        /// and ButtonsAreLoaded untouched.
        /// </summary>
        public async Task<bool> ReadSizeCache(CBMenuSubMenuSizeMenuButtonCache sizeCache)
        {
            var folder = GetFolder(true);
            var filePath = Path.Combine(folder, sizeCache.GetFileName());
            if (File.Exists(filePath))
            {
                await Task.Run(() =>
                {
                    FileStream inStream = new FileStream(filePath, FileMode.Open, System.Security.AccessControl.FileSystemRights.Read, FileShare.Read, 4096, FileOptions.SequentialScan);
                    var reader = new BinaryReader(inStream);
                    var stream = reader.BaseStream;
                    foreach (var buttonEntry in sizeCache.ButtonEntries)
                    {
                        int[] ints = new int[buttonEntry.ImageDataLength / 4];
                        long count = 0;
                        var endOfInts = stream.Position + buttonEntry.ImageDataLength;
                        while (stream.Position != endOfInts)
                        {
                            ints[count++] = reader.ReadInt32();
                        }
                        buttonEntry.ImageData = ints;
                        buttonEntry.IsLoaded = true;
                        buttonEntry.ImageDataChanged = false;
                    }
                    reader.Close();
                    inStream.Close();
                });
            }
            else
            {
                return false;
            }
            sizeCache.ButtonsAreLoaded = true;
            return true;
        }

        /// <summary>
        /// Writes each entry's int[] back to back and records where it landed: ImageDataOffset is
        /// the byte offset of its first value and ImageDataLength is its size in bytes. Example:
        /// arrays of 3 and 2 ints give offsets 0 and 12 with lengths 12 and 8. HasFile and
        /// NeedsToBeWritten change only after the streams are closed.
        /// </summary>
        public async Task<bool> WriteSizeCache(CBMenuSubMenuSizeMenuButtonCache sizeCache)
        {
            var folder = GetFolder(true);
            var filePath = Path.Combine(folder, sizeCache.GetFileName());

            await Task.Run(() =>
            {
                FileStream opStream = File.OpenWrite(filePath);
                var writer = new BinaryWriter(opStream);
                long offset = 0;
                foreach (var buttonEntry in sizeCache.ButtonEntries)
                {
                    int[] ints = (int[])buttonEntry.ImageData;
                    var len = ints.Length;
                    for (long i = 0; i < len; i++)
                    {
                        writer.Write(ints[i]);
                    }
                    buttonEntry.ImageDataOffset = offset;
                    buttonEntry.ImageDataLength = len * 4;
                    offset += len * 4;
                }

                writer.Flush();
                writer.Close();
                opStream.Close();
                sizeCache.HasFile = true;
                sizeCache.NeedsToBeWritten = false;
            });

            return true;
        }

        /// <summary>
        /// Checks both external storage permissions and, if either is missing, requests both with
        /// code 1001. That is the value of MainActivity.WriteDownloadsDirPermissionRequestId, so
        /// the user's answer arrives in MainActivity.OnRequestPermissionsResult. The method returns
        /// without waiting for that answer, and below SDK level 19 it neither checks nor requests.
        /// </summary>
        async System.Threading.Tasks.Task GetReadWritePermissionsAsync()
        
        {
            string[] PermissionsLocation =
                    {
                        Android.Manifest.Permission.WriteExternalStorage,
                        Android.Manifest.Permission.ReadExternalStorage
                    };

            var writePermissionGranted = false;
            var readPermissionGranted = false;

            if ((int)Build.VERSION.SdkInt >= 19)
            {

                if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    writePermissionGranted = true;
                }

                if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    readPermissionGranted = true;
                }

                if (!writePermissionGranted || !readPermissionGranted)
                {
                    Android.Support.V4.App.ActivityCompat.RequestPermissions((Android.App.Activity)Xamarin.Forms.Forms.Context, PermissionsLocation, 1001);


                }
            }
        }

        /// <summary>
        /// True tells callers that image data handed to and returned by this class is an int[],
        /// matching the casts in WriteButtonImage and WriteSizeCache.
        /// </summary>
        public bool IsImageDataInts()
        {
            return true;
        }
    }
}
