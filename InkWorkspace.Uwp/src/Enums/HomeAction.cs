/*
 * Home screen actions that RequestHomeAction passes to the host through HomeActionRequested.
 */
namespace InkWorkspace.Uwp.Enums
{
    public enum HomeAction
    {
        TakeScreenshot,
        EmojiPicker,
        Clipboard,
        Magnifier,
        Narrator,
        MathInputPanel,
        GameBar,
        Run,
        Lock,
        Shutdown,
    }
}
