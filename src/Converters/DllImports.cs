/*
 * Declares the Win32 GDI DeleteObject function, which frees a GDI object handle.
 */
using System.Runtime.InteropServices;

namespace Miviro.SiriusConfig.Converters
{
    public static class DllImports
    {
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(System.IntPtr hObject);
    }
}
