namespace Miviro.SiriusConfig
{
    /// <summary>
    /// Sound types of the Win32 MessageBeep function.
    /// </summary>
    public enum MessageBeepCodes : uint
    {
        MB_OK = 0x00000000,
        MB_ICONERROR = 0x00000010,
        MB_ICONQUESTION = 0x00000020,
        MB_ICONEXCLAMATION = 0x00000030,
        MB_ICONASTERISK = 0x00000040
    }
}
