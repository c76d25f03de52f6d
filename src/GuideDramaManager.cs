/*
 * Plays the scripted first-run scene in which a spawned guide fairy leads the first player
 * character between waypoints while chat bubbles play. StartGuide prepares the camera, a looping
 * sound, the home-page lock and the scene desks. After that, each step moves both characters with
 * MoveToNextPos and starts the next step from a chat's completion callback, running through
 * _StartGuide, GuildTool, NewGuide and AvpGoing to EndGuide. All steps share the waypoint counter
 * nextIndex, so they must run in that order. SkipGuide jumps straight to EndGuide, which destroys
 * the object.
 */
using UnityEngine;
using System;

public class GuideDramaManager : MonoBehaviour
{
    private static GuideDramaManager _instance = null;
    public static GuideDramaManager instance
    {
        get
        {
            // Unity's overloaded == also treats a destroyed component as null, so after EndGuide
            // destroys the object the next access builds a new one with nextIndex back at 1.
            if (_instance == null)
            {
                GameObject obj = new GameObject("GuildDramaManager");
                _instance = obj.AddComponent<GuideDramaManager>();
            }
            return _instance;
        }
    }

    public static bool isSkip = false;

    /// <summary>
    /// Index into the DotManager waypoint arrays; it starts at 1 because guileAvpV3[0] is where
    /// LoadAvp spawns the fairy.
    /// </summary>
    int nextIndex = 1;
    FairyActionController avpAction;
    FairyActionController playAction;
    AudioSource sfx1;
    Vector3 currentV3;

    public void StartGuide()
    {
        isSkip = false;

        CameraController.instance.ResetCameraToZero();
        GameManager.instance.StartBgm();

        // The loop's source is kept so EndGuide can fade out this exact sound.
        sfx1 = AudioManager.instance.GetChannel(AudioManager.ChannelID.SFX).PlayLoop("SFX_1");

        if (Common.isIpad())
        {
            ChangeScreen(new Vector3(-400, 0, 0));
        }

        GameManager.isLockHomePage = true;
        CameraController.instance.SetDistanceTime(4);
        CameraController.instance.SetMovePosTime(4);

        CollisionModeManager.instance.ChangeSceneDeskActiveState(false);

        avpAction = LoadAvp();
        playAction = GameManager.instance.playChaList[0].fairyActionController;

        _StartGuide();

        // The key is saved only when AvpGoing finishes, so the skip button appears from the second
        // run on; skipping never saves it.
        if (SerializeData.instance.hasKey("FristGuideDrama"))
        {
            MainUI.instance.ShowSkip(SkipGuide);
        }
    }

    private void SkipGuide()
    {
        isSkip = true;
        // Stops the timers registered on this gameObject, which every delayed step in this class
        // uses.
        Timer.Stop(gameObject);
        MainUI.instance.ShowStartMask(0.2f, () =>
       {
           avpAction.StopNav();
           playAction.StopNav();

           EndGuide();
       });
    }

    private void _StartGuide()
    {
        Timer.RunTimer(
            gameObject,
            () =>
           {
               MoveToNextPos(() =>
               {
                   // Chat 293 is used as a format string filled with the player's lastName. This
                   // calls the string overload, so 2 is the total display time, not seconds per
                   // line.
                   ShowChat(string.Format(GetChat(293), GameManager.instance.playChaList[0].chaData.lastName), () =>
                   {
                       ShowChat(294, () =>
                       {
                           ShowChat(295, GuildTool, 3);
                       }, 3);

                   }, 2);
               }, () =>
               {

               });
           }
            , 0.5f);
    }

    private FairyActionController LoadAvp()
    {
        Fairy fairy = new Fairy("Prefab/Cha/NO_AVP", 17, DotManager.Instance.guileAvpV3[0]);
        fairy.initChat();
        return fairy.fairyActionController;
    }

    /// <summary>
    /// Sends the fairy to guileAvpV3[nextIndex] and the player to a guilePlayV3 point. Each
    /// callback runs once that character arrives and goes idle. The two arrivals are independent,
    /// so step code must not assume both are done.
    /// </summary>
    private void MoveToNextPos(Action avp, Action play, float playDelay = 0)
    {
        avpAction.MoveToTarget(DotManager.Instance.guileAvpV3[nextIndex], () =>
       {
           avpAction.StartIdle();
           avp();
       });
        if (playDelay != 0)
        {
            // The lambda reads nextIndex when the timer fires, after the increment below, so
            // nextIndex - 1 is the same waypoint the fairy got: with nextIndex 2 and delay 1, the
            // fairy heads for guileAvpV3[2] and one second later the player heads for
            // guilePlayV3[2].
            Timer.RunTimer(gameObject, () =>
           {
               playAction.MoveToTarget(DotManager.Instance.guilePlayV3[nextIndex - 1], () =>
              {
                  playAction.StartIdle();
                  play();
              });
           }, playDelay);
        }
        else
        {
            playAction.MoveToTarget(DotManager.Instance.guilePlayV3[nextIndex], () =>
           {
               playAction.StartIdle();
               play();
           });
        }

        nextIndex++;
    }

    private void NewGuide()
    {
        ShowChat(301, () =>
        {
            ShowChat(302, () =>
            {
                ShowChat(303, () =>
                {
                    AvpGoing();
                }, 3);
            }, 3);

        }, 3);
    }

    private void GuildTool()
    {
        // The camera pan starts half a second in while both characters walk; the player leaves one
        // second after the fairy.
        Timer.RunTimer(
            gameObject,
            () =>
           {
               CameraController.instance.SetOwnSistance(26);
               ChangeScreen(new Vector3(-440, 58, 0));
           }
            , 0.5f);

        MoveToNextPos(() =>
        {
            avpAction.ChangeDirection("l");

            ShowChat(297, () =>
            {
                ShowChat(298, NewGuide, 3);
            }, 3);

        }, () =>
        {
            playAction.ChangeDirection("r");

        }, 1);
    }

    private void GuildStove()
    {
        MoveToNextPos(() =>
        {
            avpAction.ChangeDirection("l");

            Furnace furnace = (Furnace)CollisionModeManager.instance.GetDeskById(501);
            furnace.bigFire.Play();
            ShowChat(299, () =>
           {
               furnace.bigFire.Stop();
               GuildIceBox();
           }, 3);
        }, () =>
        {
            playAction.ChangeDirection("r");

        }, 0.2f);
    }

    private void GuildIceBox()
    {
        MoveToNextPos(() =>
        {
            ActionDesk iceBox = (ActionDesk)CollisionModeManager.instance.GetDeskById(506);
            iceBox.actionController.StartAction(BaseActionController.ActionType.desk_b, false);

            ActionDesk sick = (ActionDesk)CollisionModeManager.instance.GetDeskById(507);
            sick.actionController.StartAction(BaseActionController.ActionType.desk_b, false);

            ShowChat(300, () =>
           {
               ShowChat(301, () =>
              {
                  iceBox.actionController.StartAction(BaseActionController.ActionType.desk_a, false);
                  sick.actionController.StartAction(BaseActionController.ActionType.desk_a, false);

                  ShowChat(302, () =>
                 {
                     ShowChat(303, () =>
                    {
                        AvpGoing();
                    }, 3);
                 }, 3);
              }, 3);
           }, 3);

        }, () =>
        {
            playAction.ChangeDirection("r");

        }, 0.5f);
    }

    public void AvpGoing()
    {
        Timer.RunTimer(
            gameObject,
            () =>
           {
               ShowChat(304);
           }
            , 0.5f);

        // EndGuide and the completion flag run only after the fairy reaches ThiefBothPosA[1]; chat
        // 304 shows on the way.
        avpAction.MoveToTarget(DotManager.Instance.ThiefBothPosA[1], () =>
       {
           EndGuide();

           SerializeData.instance.SaveReach("FristGuideDrama", "true");
       });
    }

    private void EndGuide()
    {
        MainUI.instance.HideSkip();
        AudioManager.instance.GetChannel(AudioManager.ChannelID.SFX).FadeStop(sfx1);

        avpAction.fairy.Clear();

        // Leaves the camera at the same point GuildTool panned to, with no pending overshoot.
        CameraController.instance.movePos = new Vector3(-440, 58, 0);
        CameraController.instance.movePosOver = Vector3.zero;
        GameManager.isLockHomePage = false;
        CameraController.instance.ResetDistanceMoveAndMovePosTime();
        GameManager.instance.EndDay();
        CollisionModeManager.instance.ChangeSceneDeskActiveState(true);

        // Destroy takes effect at the end of the frame, so the line after it still runs.
        Destroy(gameObject);
        CameraController.isLock = true;
    }

    private string GetChat(int id)
    {
        return GameDataManager.instance.chatDataDic[id].task;
    }

    private void ChangeScreen(Vector3 v3)
    {
        CameraController.instance.SetMovePos(v3);
    }

    private void ShowChat(int id, Action complete = null, float secondsPerLine = 3f)
    {
        string text = GetChat(id);
        // Display time grows with the text: 3 lines at secondsPerLine = 3 stay 9 seconds.
        float timeLen = BubbleWidget.Line(text, 30) * secondsPerLine;
        ShowChat(text, complete, timeLen);
    }

    private void ShowChat(string str, Action complete = null, float seconds = 3f)
    {
        // Every chat appears in the fairy's bubble, and complete is passed on so the next step
        // starts from it.
        avpAction.fairy.chatBullel.Show(str, null, null, seconds, complete);
    }
}
