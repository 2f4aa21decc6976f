namespace ThrottleLibrary.Util
{
    /// <summary>
    /// What the imaging library does with a buffer once its image is released.
    /// </summary>
    public enum BufferDisposalFlag
    {
        BufferDisposalFlagNone = 0,
        BufferDisposalFlagGlobalFree = 1,
        BufferDisposalFlagCoTaskMemFree = 2,
        BufferDisposalFlagUnmapView = 3
    }
}
