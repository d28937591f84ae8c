using CommonLib;
using System;
using UnityEngine;

/// <summary>
/// The native file dialogs. They are a part of the device: this plain stand-in shows none and answers with the
/// path the Host sets in DialogPath (by default the CHESSERA_DIALOG_PATH environment variable). With no path the
/// dialog is taken as cancelled: the callback is not called.
/// </summary>
public class UtilsLayer
{
    private const string DIALOG_PATH_VARIABLE = "CHESSERA_DIALOG_PATH";

    private static UtilsLayer instance = new UtilsLayer();

    /// <summary>
    /// The path every dialog answers with; null or empty: cancel.
    /// </summary>
    public static string DialogPath = Environment.GetEnvironmentVariable(DIALOG_PATH_VARIABLE);

    public static UtilsLayer Instance
    {
        get
        {
            return instance;
        }
    }

    public void ShowSaveFolderDialog(string title, CommonUtils.GenericCallbackWithData callback)
    {
        answer("save folder", title, callback);
    }

    public void ShowLoadFileDialog(string title, string extensionName, string[] extensions, CommonUtils.GenericCallbackWithData callback)
    {
        answer("load file", title, callback);
    }

    public void ShowSaveFileDialog(string title, string extensionName, string[] extensions, CommonUtils.GenericCallbackWithData callback)
    {
        answer("save file", title, callback);
    }

    private void answer(string dialog, string title, CommonUtils.GenericCallbackWithData callback)
    {
        if (string.IsNullOrEmpty(DialogPath))
        {
            Debug.Log("UtilsLayer: " + dialog + " dialog '" + title + "' cancelled (no " + DIALOG_PATH_VARIABLE + ")");
            return;
        }
        callback?.Invoke(DialogPath);
    }
}
