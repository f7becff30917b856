/*
 * Binds comdlg32's GetOpenFileName through P/Invoke. CharSet.Auto picks the wide entry on Windows,
 * so the dialog writes UTF-16 text, which OfficeFileUpload reads at two bytes per character.
 */
using System;
using System.Runtime.InteropServices;

namespace LordeTra.Phone
{
    /// <summary>
    /// Hooks up to the native dlls
    /// </summary>
    public class OpenFileDialog
    {
        [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
        public static extern Boolean GetOpenFileName([In, Out] OpenFileName ofn);

        public static Boolean GetOpenFileName1([In, Out] OpenFileName ofn)
        {
            return GetOpenFileName(ofn);
        }
    }
}
