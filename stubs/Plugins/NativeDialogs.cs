// Stand-in for the native message-box plugin: prints the box, keeps it for the host and answers with the first button.
using System;

public class NativeDialogs
{
    private static readonly NativeDialogs instance = new NativeDialogs();

    public static NativeDialogs Instance { get { return instance; } }

    /// <summary>The last box shown, as printed: "box: TITLE | TEXT | [B1] [B2]".</summary>
    public string LastMessageBox;

    public void ShowMessageBox(string title, string text, string[] buttons, Action<string> callback)
    {
        LastMessageBox = "box: " + title + " | " + text + " |";
        foreach (var button in buttons)
            LastMessageBox += " [" + button + "]";
        Console.WriteLine(LastMessageBox);
        if (callback != null)
            callback(buttons[0]);
    }
}
