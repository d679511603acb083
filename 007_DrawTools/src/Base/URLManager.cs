/*
 * Hands a URL to the operating system through Process.Start after replacing each U+2000 character
 * with a plain space. It returns false instead of throwing when the start fails, a null url
 * included.
 */
using System;
using System.Runtime.InteropServices;
using Base;

namespace Base
{
    /// <summary>
    /// Opens URLs with the system's default handler.
    /// </summary>
    [ComVisible(false)]
    public class URLManager
    {
        public static bool OpenUrl(object ownerObject, string url)
        {
            bool res = true;
            try
            {
                System.Diagnostics.Process.Start(url.Replace('\u2000', ' '));
            }
            catch
            {
                res = false;
            }
            return res;
        }
    }
}
