namespace InkWorkspace.Wpf.Enums
{
    /// <summary>
    /// The tracks of a recording; each is captured into a file of its own.
    /// </summary>
    public enum CapturedMediaType
    {
        Video,
        SystemAudio,
        MicrophoneAudio,
    }
}
