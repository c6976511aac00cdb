// Stand-in for UniClipboard (global static): an in-memory clipboard, logged when set.
using UnityEngine;

public static class UniClipboard
{
    static string text = "";

    public static void SetText(string str)
    {
        text = str ?? "";
        Debug.Log("UniClipboard: " + text.Length + " characters copied");
    }

    public static string GetText() => text;
}
