/*
 * Runs once at startup through Unity's Awake to set the version numbers and client platform in
 * Global and, outside the editor, size and restyle the game window. In the editor it clears all
 * PlayerPrefs instead. If the file named by Global.DebugFile exists, config.txt is read to switch
 * on debug mode and override the web server address.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using UnityEngine;

public class Init : MonoBehaviour
{
    const uint SWP_SHOWWINDOW = 0x0040;
    const int GWL_STYLE = -16;
    const int WS_BORDER = 1;
    const int WS_POPUP = 0x800000;

    public Rect screenPosition;

    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowLong(IntPtr hwnd, int _nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll")]
    static extern IntPtr GetForegroundWindow();

    // Use this for initialization
    void Awake()
    {
        // Version 4.9.10, stored as three separate fields.
        Global.MajorVer = 4;
        Global.MinorVer = 9;
        Global.RevisionVer = 10;
        bool isWindowsPC = false;
        Global.ClientType = Global.CLIENT_TYPE_WIN;
        Global.Platform = "win";
        // Only a built player counts as a Windows PC here, so the window calls below never run
        // inside the editor.
        if (!UnityEngine.Application.isEditor)
        {
            isWindowsPC = true;

        }
        if (isWindowsPC)
        {
            
            Resolution[] resolutions = Screen.resolutions;
            // Uses the last entry of Screen.resolutions, windowed (false), before the native
            // window is changed.
            Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height, false);
            // The handle comes from GetForegroundWindow, so the window that has focus at this
            // moment is the one changed.
            SetWindowLong(GetForegroundWindow(), GWL_STYLE, WS_BORDER);
            SetWindowPos(GetForegroundWindow(), 0, (int)screenPosition.x, (int)screenPosition.y, Screen.currentResolution.width, Screen.currentResolution.height, SWP_SHOWWINDOW);

        }
        else
        {

            // Every editor run starts with empty PlayerPrefs.
            PlayerPrefs.DeleteAll();

            Debug.Log("======================PlayerPrefs  DeleteAll===================");
        }
        if (File.Exists(Global.DebugFile))
        {
            string str = File.ReadAllText("config.txt");
            // Matched anywhere in the text, not per line, so a line such as "#DEBUGMODE=1" also
            // turns debug mode on.
            if (str.IndexOf("DEBUGMODE=1") != -1)
            {
                Global.DebugMode = 1;
            }
            foreach (string line in str.Split('\n'))
            {
                // Trim removes a trailing '\r', so files with Windows line endings still match.
                if (line.Trim().StartsWith("WEBSERVER="))
                {
                    // "WEBSERVER=" is 10 characters, so "WEBSERVER=host:80" yields "host:80". A
                    // later line overrides an earlier one.
                    Global.WebServer = line.Trim().Substring(10);
                }
            }
        }
    }

}
