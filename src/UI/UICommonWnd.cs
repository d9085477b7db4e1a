using System;
using ClientCore;
using UnityEngine.UI;

// A message window with OK, or the double-reward offer with video and decline buttons.
public class UICommonWnd : WWindow
{
    public Text txtContent;

    private Action _onOk;
    private Action _onVideo;
    private Action _onDecline;

    public void Show(string text, Action onOk)
    {
        gameObject.SetActive(true);
        txtContent.text = text;
        _onOk = onOk;
    }

    public void Show(int textId, Action onOk)
    {
        Show(Language.instance.GetText(textId), onOk);
    }

    public void ShowDoubleRewards(Action onVideo, Action onDecline)
    {
        gameObject.SetActive(true);
        _onVideo = onVideo;
        _onDecline = onDecline;
    }

    [ComBind]
    public void OnOk()
    {
        Close(_onOk);
    }

    [ComBind]
    public void OnVideo()
    {
        Close(_onVideo);
    }

    [ComBind]
    public void OnDecline()
    {
        Close(_onDecline);
    }

    // Hides the window, forgets all callbacks so each runs once, then calls the chosen one.
    private void Close(Action callback)
    {
        gameObject.SetActive(false);
        _onOk = _onVideo = _onDecline = null;
        if (callback != null)
        {
            callback();
        }
    }
}
