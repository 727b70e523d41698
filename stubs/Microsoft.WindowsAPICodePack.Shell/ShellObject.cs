// Stand-in for the Shell part of the Windows API Code Pack: only the members evvetia calls. The
// dropped items are the file paths of the drop (FileDrop); a thumbnail is the file's associated icon.
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>The shell items carried by a drag-and-drop data object.</summary>
    public class ShellObjectCollection : List<ShellObject>
    {
        public static ShellObjectCollection FromDataObject(System.Runtime.InteropServices.ComTypes.IDataObject dataObject)
        {
            var collection = new ShellObjectCollection();
            var paths = new DataObject(dataObject).GetData(DataFormats.FileDrop) as string[];
            if (paths != null)
            {
                foreach (string path in paths)
                {
                    collection.Add(new ShellObject(path));
                }
            }
            return collection;
        }
    }

    /// <summary>One dropped item, named by its file system path.</summary>
    public class ShellObject
    {
        internal ShellObject(string parsingName)
        {
            ParsingName = parsingName;
        }

        public string ParsingName { get; }

        public bool IsFileSystemObject
        {
            get { return File.Exists(ParsingName) || Directory.Exists(ParsingName); }
        }

        public bool IsLink
        {
            get { return string.Equals(Path.GetExtension(ParsingName), ".lnk", System.StringComparison.OrdinalIgnoreCase); }
        }

        public ShellThumbnail Thumbnail
        {
            get { return new ShellThumbnail(ParsingName); }
        }
    }

    /// <summary>The picture of a shell item.</summary>
    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        public BitmapSource BitmapSource
        {
            get
            {
                using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(_path))
                {
                    BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    source.Freeze();
                    return source;
                }
            }
        }
    }
}
