/*
 * Handles drag-and-drop of shell items, reading them through the Windows API Code Pack's
 * ShellObjectCollection from the "Shell IDList Array" clipboard format. OnDragEnter shows a copy
 * effect when it finds executables, shortcuts whose target is an .exe, or items whose parsing name
 * contains "!". OnDrop walks the same collection and counts the items whose thumbnail can be
 * rendered to PNG. The two methods share no state, and each re-reads the drag data itself.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using Microsoft.WindowsAPICodePack.Shell;

namespace cc.brirazo.evvetia.Views.App
{
    class App_DropHandler
    {
        /// <summary>
        /// Reads the dropped shell items and renders each one's thumbnail to PNG in memory. Only
        /// drops that carry the "Shell IDList Array" format are handled; otherwise 0 is returned.
        /// Returns the number of items whose thumbnail was read, with maxIndex the last one's index.
        /// </summary>
        public static int OnDrop(object sender, DragEventArgs e, out int maxIndex)
        {
            System.Object o = e.Data.GetData("Shell IDList Array");
            // Starts at -1 and rises with count, so on return it equals count - 1. For example,
            // three items with one failing thumbnail give count 2 and maxIndex 1, and without the
            // format it stays -1.
            maxIndex = -1;
            if (o != null)
            {
                ShellObjectCollection shellObjects = ShellObjectCollection.FromDataObject((System.Runtime.InteropServices.ComTypes.IDataObject)e.Data);
                int count = 0;
                foreach (Object item in shellObjects)
                {
                    ShellObject shellObj = item as ShellObject;
                    // An item whose thumbnail cannot be read or encoded throws here and is skipped
                    // by the empty catch, adding to neither count nor maxIndex.
                    try
                    {
                        System.Windows.Media.Imaging.BitmapSource bitmap = shellObj.Thumbnail.BitmapSource;
                        System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                        MemoryStream ms = new MemoryStream();
                        encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
                        // The encoded bytes are copied out with ToArray, which still works after
                        // Close, before being reopened as a GDI+ Bitmap.
                        encoder.Save(ms);
                        ms.Close();
                        Bitmap bm = new Bitmap(new MemoryStream(ms.ToArray()));
                        bm.Dispose();
                        count++;
                        maxIndex++;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return count;
            }
            return 0;
        }

        public static void OnDragEnter(object sender, DragEventArgs e)
        {
            // Stays false unless some item qualifies and is never cleared once set, so one
            // qualifying item among many is enough for Copy.
            bool bValid = false;
            // An exception from any item ends the loop early but keeps whatever bValid already
            // holds, so an earlier match still yields Copy.
            try
            {
                System.Object o = e.Data.GetData("Shell IDList Array");
                if (o != null)
                {
                    ShellObjectCollection shellObjects = ShellObjectCollection.FromDataObject((System.Runtime.InteropServices.ComTypes.IDataObject)e.Data);
                    foreach (Object item in shellObjects)
                    {
                        ShellObject shellObj = item as ShellObject;
                        if (shellObj.IsFileSystemObject && shellObj.IsLink)
                        {
                            string parsingName = shellObj.ParsingName;
                            // This .lnk test is case-sensitive, unlike the .exe tests.
                            if (parsingName.EndsWith(".lnk"))
                            {
                                ShellLink.Shortcut sc = ShellLink.Shortcut.ReadFromFile(parsingName);
                                if (sc.LinkFlags.HasFlag(ShellLink.Flags.LinkFlags.HasLinkInfo))
                                {
                                    string localBasePath = sc.LinkInfo.LocalBasePath;
                                    // The target is LocalBasePath plus CommonPathSuffix when the
                                    // suffix exists, and only that combined path is tested for
                                    // .exe.
                                    if (sc.LinkInfo.CommonPathSuffix != null)
                                        localBasePath += sc.LinkInfo.CommonPathSuffix;
                                    if (localBasePath.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        bValid = true;
                                    }
                                }
                            }
                            else if (parsingName.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase))
                            {
                                bValid = true;
                            }
                        }
                        else
                        {
                            // Items that are not file-system links, including plain files, reach
                            // only this test.
                            if (shellObj.ParsingName.Contains("!"))
                            {
                                //使用UWP打包的应用
                                bValid = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            if (bValid)
                e.Effects = DragDropEffects.Copy;
            else
                e.Effects = DragDropEffects.None;
            return;
        }
    }
}
