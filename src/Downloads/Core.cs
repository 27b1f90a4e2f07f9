/*
 * Declares the user32 SendMessage call with an unsigned lParam.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Downloads
{
    static class Core
    {
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, uint lParam);
    }
}
