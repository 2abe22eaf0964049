/*
 * Stores icons as files under an Icons folder in the app's personal folder, laid out as
 * Type/Category/Name folders taken from the icon id, with a single index.xml at the Icons root.
 * Writes create any missing folders and store decoded base64 bytes, while reads create nothing and
 * return null when the Icons or id folder is absent. Every id part and icon file name passes
 * through CombineWithin, which throws ArgumentException when the resolved path would leave its
 * parent folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using ElteNex.Data;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.CBIconCachePlatformCode_Droid))]
namespace ElteNex.Droid
{
    public class CBIconCachePlatformCode_Droid : ICBIconCachePlatformCode
    {
        private string GetIconsFolder(bool createIfNotExists = true)
        {
            string iconsFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Icons");

            if (createIfNotExists && !Directory.Exists(iconsFolder))
            {
                Directory.CreateDirectory(iconsFolder);
            }

            return iconsFolder;
        }

        private string GetSubFolder(string parentFolder, string subFolderName, bool createIfNotExists = true)
        {
            string subFolder = Path.Combine(parentFolder, subFolderName);
            if (createIfNotExists && !Directory.Exists(subFolder))
            {
                Directory.CreateDirectory(subFolder);
            }

            return subFolder;
        }

        private static string CombineWithin(string baseFolder, string name)
        {
            string combined = Path.Combine(baseFolder, name);
            // Resolves both paths to absolute form; with base /x/Icons, the name a/../../b
            // resolves to /x/b, which neither equals the root nor starts with /x/Icons/, so it
            // throws, while . resolves to the root itself and is allowed.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar);
            string full = Path.GetFullPath(combined);
            // Adding the separator before the prefix test keeps a sibling such as /x/IconsOld from
            // passing as inside /x/Icons.
            if (full != root && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new ArgumentException("Icon path is outside its folder: " + name);
            }
            return combined;
        }

        private string GetIdFolder(string parentFolder, CBIconId id, bool createIfNotExists = true)
        {
            // Each of the three id parts is checked against the folder above it before going one
            // level deeper, so no part can step out through another.
            string typeFolder = CombineWithin(parentFolder, id.Type);
            if (createIfNotExists && !Directory.Exists(typeFolder))
            {
                Directory.CreateDirectory(typeFolder);
            }

            string categoryFolder = CombineWithin(typeFolder, id.Category);
            if (createIfNotExists && !Directory.Exists(categoryFolder))
            {
                Directory.CreateDirectory(categoryFolder);
            }

            string nameFolder = CombineWithin(categoryFolder, id.Name);
            if (createIfNotExists && !Directory.Exists(nameFolder))
            {
                Directory.CreateDirectory(nameFolder);
            }

            return nameFolder;
        }



        public async Task<string> ReadIcon(CBIconId id, CBIcon icon)
        {
            var iconsFolder = GetIconsFolder(false);
            if (!Directory.Exists(iconsFolder))
            {
                return null;
            }

            string idFolder = GetIdFolder(iconsFolder, id, false);
            if (!Directory.Exists(idFolder))
            {
                return null;
            }

            // When the id folder exists but the file does not, File.ReadAllText throws
            // FileNotFoundException instead of a null being returned.
            string iconPath = CombineWithin(idFolder, icon.FileName);

            string iconFileContents = null;
            await Task.Run(() =>
            {
                iconFileContents = File.ReadAllText(iconPath);
            });

            return iconFileContents;
        }

        public async Task<string> ReadIndexFile()
        {
            var iconsFolder = GetIconsFolder(false);
            if (!Directory.Exists(iconsFolder))
            {
                return null;
            }

            string indexFilePath = Path.Combine(iconsFolder, "index.xml");
            if (!File.Exists(indexFilePath))
            {
                return null;
            }

            string fileContents = null;
            await Task.Run(() =>
            {
                fileContents = File.ReadAllText(indexFilePath);
            });

            return fileContents;
        }

        public async Task<CBIcon> WriteIcon(CBIconId id, int size, string fileName, string imageAsBase64Str)
        {
            var iconsFolder = GetIconsFolder();
            string idFolder = GetIdFolder(iconsFolder, id);
            // Decoding happens before any write, so invalid base64 throws FormatException and
            // leaves no file, though the id folders already exist by then.
            var byteArray = Convert.FromBase64String(imageAsBase64Str);

            // The size is prefixed to the stored name, e.g. size 48 with logo.png gives
            // 48_logo.png, and the returned CBIcon carries that prefixed name so ReadIcon can find
            // the file.
            string fileNameToWrite = $"{size}_{fileName}";
            string filePathToWrite = CombineWithin(idFolder, fileNameToWrite);

            await Task.Run(() =>
            {
                System.IO.File.WriteAllBytes(filePathToWrite, byteArray);
            });

            CBIcon icon = new CBIcon
            {
                Loaded = false,
                FileName = fileNameToWrite,
                Size = size,
            };

            return icon;
        }

        public async Task<bool> WriteIndexFile(string indexFileContents)
        {
            var iconsFolder = GetIconsFolder();
            string filePathToWrite = Path.Combine(iconsFolder, "index.xml");

            await Task.Run(() =>
            {
                // Replaces any existing index file whole.
                System.IO.File.WriteAllText(filePathToWrite, indexFileContents);
            });

            return true;
        }

    }
}
