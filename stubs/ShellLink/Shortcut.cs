// Stand-in for ShellLink (Securify): a small reader of the .lnk format (MS-SHLLINK) that reads
// only what evvetia asks for - the link flags and the LinkInfo paths.
using System;
using System.IO;
using System.Text;
using ShellLink.Flags;
using ShellLink.Structures;

namespace ShellLink
{
    /// <summary>A shell link file: its ShellLinkHeader flags and its LinkInfo, when it has one.</summary>
    public class Shortcut
    {
        private const int HeaderSize = 0x4C;

        public LinkFlags LinkFlags { get; private set; }

        public LinkInfo LinkInfo { get; private set; }

        public static Shortcut ReadFromFile(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            if (data.Length < HeaderSize || BitConverter.ToUInt32(data, 0) != HeaderSize)
            {
                throw new FormatException("Not a shell link file: " + path);
            }
            var shortcut = new Shortcut();
            shortcut.LinkFlags = (LinkFlags)BitConverter.ToUInt32(data, 0x14);
            int offset = HeaderSize;
            if (shortcut.LinkFlags.HasFlag(LinkFlags.HasLinkTargetIDList))
            {
                offset += 2 + BitConverter.ToUInt16(data, offset);
            }
            if (shortcut.LinkFlags.HasFlag(LinkFlags.HasLinkInfo))
            {
                shortcut.LinkInfo = LinkInfo.Read(data, offset);
            }
            return shortcut;
        }
    }
}

namespace ShellLink.Flags
{
    [Flags]
    public enum LinkFlags : uint
    {
        HasLinkTargetIDList = 0x00000001,
        HasLinkInfo = 0x00000002
    }
}

namespace ShellLink.Structures
{
    /// <summary>The LinkInfo structure: where the link target lives on the local volume.</summary>
    public class LinkInfo
    {
        private const uint VolumeIDAndLocalBasePath = 0x1;

        /// <summary>The local path prefix, or null when the target is not on a local volume.</summary>
        public string LocalBasePath { get; private set; }

        public string CommonPathSuffix { get; private set; }

        internal static LinkInfo Read(byte[] data, int start)
        {
            uint headerSize = BitConverter.ToUInt32(data, start + 4);
            uint flags = BitConverter.ToUInt32(data, start + 8);
            int localBasePathOffset = BitConverter.ToInt32(data, start + 16);
            int commonPathSuffixOffset = BitConverter.ToInt32(data, start + 24);
            bool unicode = headerSize >= 0x24;
            var info = new LinkInfo();
            if ((flags & VolumeIDAndLocalBasePath) != 0)
            {
                info.LocalBasePath = unicode
                    ? ReadUnicode(data, start + BitConverter.ToInt32(data, start + 28))
                    : ReadAnsi(data, start + localBasePathOffset);
            }
            info.CommonPathSuffix = unicode
                ? ReadUnicode(data, start + BitConverter.ToInt32(data, start + 32))
                : ReadAnsi(data, start + commonPathSuffixOffset);
            return info;
        }

        private static string ReadAnsi(byte[] data, int offset)
        {
            int end = offset;
            while (data[end] != 0)
            {
                end++;
            }
            return Encoding.Default.GetString(data, offset, end - offset);
        }

        private static string ReadUnicode(byte[] data, int offset)
        {
            int end = offset;
            while (data[end] != 0 || data[end + 1] != 0)
            {
                end += 2;
            }
            return Encoding.Unicode.GetString(data, offset, end - offset);
        }
    }
}
