// Stand-in for HFTDialog (the HappyFunTimes message box for Unity), written from the calls of
// DectectionTouch: HFTDialog.MessageBox(title, message, callback) after saving a shape.
// The dialog is a GameObject named "HFTDialog" holding this behaviour, with children
// "HFTDialogTitle" and "HFTDialogMessage" (a Text each, in that order) and "HFTDialogOK" (the Button
// that dismisses it); its text is also written to the console when it opens.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HFTDialog : MonoBehaviour
{
    public const string DialogName = "HFTDialog";

    public const string TitleName = "HFTDialogTitle";

    public const string MessageName = "HFTDialogMessage";

    public const string OkButtonName = "HFTDialogOK";

    private Action callback;

    // The title, message and OK objects, destroyed with the dialog.
    private readonly List<GameObject> parts = new List<GameObject>();

    private bool dismissed;

    /// <summary>
    /// Opens a dialog showing the title and the message; the callback is called once, when the
    /// dialog is dismissed (its OK button pressed).
    /// </summary>
    public static HFTDialog MessageBox(string title, string message, Action callback)
    {
        var dialogObject = new GameObject(DialogName);
        var dialog = dialogObject.AddComponent<HFTDialog>();
        dialog.callback = callback;

        dialog.AddText(TitleName, title);
        dialog.AddText(MessageName, message);

        var button = dialog.AddPart(OkButtonName).AddComponent<Button>();
        button.onClick.AddListener(dialog.Dismiss);

        Console.Out.WriteLine("[dialog] " + title + ": " + message);
        return dialog;
    }

    private GameObject AddPart(string name)
    {
        var part = new GameObject(name);
        part.transform.SetParent(transform);
        parts.Add(part);
        return part;
    }

    private void AddText(string name, string content)
    {
        var text = AddPart(name).AddComponent<Text>();
        text.text = content;
    }

    /// <summary>Closes the dialog and calls its callback; later calls do nothing.</summary>
    public void Dismiss()
    {
        if (dismissed)
            return;
        dismissed = true;
        foreach (var part in parts)
        {
            if (part != null)
                Destroy(part);
        }
        Destroy(gameObject);
        var toCall = callback;
        callback = null;
        if (toCall != null)
            toCall();
    }
}
