namespace cc.brirazo.evvetia.Model
{
    /// <summary>
    /// One line group as the settings file keeps it, with its icon bytes so that the next start
    /// needs no download.
    /// </summary>
    public class ServerGroup
    {
        public long groupId;
        public string groupName;
        public string iconUrl;
        public string groupDesc;
        public long parentId;
        public long privilege;
        public byte[] evvetiaRawIcon;
        public string evvetiaGamePath;
    }
}
