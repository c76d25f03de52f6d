using System.Collections.Generic;
using System;
using UnityEngine;

public class ComicView : UIView
{
    public ComicViewController comicViewController;
    private Action onShowFinish;
    private Action onHideFinish;

    public override void OnShowSetup(params object[] viewData)
    {
        GetComponent<UIWidget>().SetAnchor(transform.parent);
        int index = 0;
        // Slots are read in a fixed order as index advances: comic data, finish callback, bgm
        // name, winter flag in slots 0 to 3.
        Dictionary<int, ComicData> comicDataDic = ParseParams(viewData, index++, new Dictionary<int, ComicData>());
        onShowFinish = ParseParams(viewData, index++, (Action)null);
        string bgm = ParseParams(viewData, index++, (string)null);
        bool isWinterMode = ParseParams(viewData, index++, false);
        comicViewController.init(comicDataDic, onShowFinish, bgm, isWinterMode);
    }

    public override void OnHideSetup(params object[] viewData)
    {
        onHideFinish = ParseParams(viewData, 0, (Action)null);
    }

    protected override void OnShowDone()
    {
        comicViewController.StartAnimate();
    }

    protected override void OnWillShow()
    {
        comicViewController.PreloadAllMusic();
    }

    protected override void OnWillHide()
    {
        //fadeOut all bgm;
        comicViewController.StopAllMusic();
        CameraController.instance.ResetCameraToZero();

        // Runs as the hide starts, after the music fade has begun.
        if (onHideFinish != null)
            onHideFinish();
    }

    /// <summary>
    /// Left empty so the back key does nothing while the comic is shown.
    /// </summary>
    public override void OnBackPressed() { }

    public void OnClickSkip()
    {
        // Once the comic has run out its own finish is on the way; a skip stops the steps still due.
        if (!comicViewController.canAnimate)
            return;
        // Clearing canAnimate first makes any ShowComic still queued by a timer or tween end
        // return at once, so the comic does not go on after the skip.
        comicViewController.canAnimate = false;
        iTween.Stop(comicViewController.UIW_blackCover.gameObject);
        iTween.Stop(comicViewController.UIT_switchImage.gameObject);
        iTween.Stop(comicViewController.UIW_textureChatBox.gameObject);
        iTween.Stop(comicViewController.UIW_blackCover.gameObject);
        onShowFinish();
    }

    public void OnClickShowNextStep()
    {
        comicViewController.ShowNextImage();
    }
}
