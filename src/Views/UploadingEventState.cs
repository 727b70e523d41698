namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// State of the analytics event upload.
    /// </summary>
    public enum UploadingEventState
    {
        None,
        Finished
    }
}
