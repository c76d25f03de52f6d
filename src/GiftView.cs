/*
 * Timed gift button: it asks an HTTP time service for the current timestamp, counts down eight
 * hours from a stored claim time, and lets the player claim one shuttle when the countdown ends.
 * NewTimeStateCheck loads the server time and the saved claim time, then starts
 * TimeStampCoroutine, which advances nowTimestamp by one each second and unlocks the button at
 * zero. Claiming saves nowTimestamp as the new claim time, and the dialog's confirm callback
 * re-runs NewTimeStateCheck, so the countdown restarts from that value. With no network, a failed
 * request or an answer without a result, the "nowifi" sprite stays and no countdown runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class GiftView : MonoBehaviour
    {
        #region 变量声明
        /// <summary>
        /// Cooldown in seconds: 8 * 60 * 60 = 28800.
        /// </summary>
        public const int GiftTimeDis = 8 * 60 * 60;
        /// <summary>
        /// Storage key under which the last claim timestamp is kept as a decimal string.
        /// </summary>
        public const string GiftTimeKey = "GiftTime";

        [SerializeField]
        private UILabel myCountDownLbl;
        [SerializeField]
        private UISprite myGiftSp;
        [SerializeField]
        private BoxCollider myCollider;
        /// <summary>
        /// Set by the coroutine once the countdown reaches zero; while true, the coroutine stops
        /// touching the label and sprite.
        /// </summary>
        private bool isCanOpen;
        /// <summary>
        /// Server time from the last fetch, advanced locally by one on each coroutine tick.
        /// </summary>
        private int nowTimestamp;
        /// <summary>
        /// Time of the last claim, read back from storage on each fetch.
        /// </summary>
        private int lastTimeStamp;

        #endregion

        #region 事件派发

        public void OnGiftBtnClick()
        {
            Dictionary<string, object> data;
            // Unauthorized players only get a message dialog; nothing is saved or granted.
            if (!LicenseManager.Instance.IsAuthorized)
            {
                data = new Dictionary<string, object>();
                data.Add("message", Common.L("unauthorized_0"));
                data.Add("shouldShowMask", true);
                UIController.instance.Show<PublicDialogView>(data);
                return;
            }
            // Saving first makes the current nowTimestamp the claim time. Disabling the collider
            // blocks further clicks while the dialog is open.
            SaveNowTime();
            myCollider.enabled = false;
            GameReach.instance.AddShuttle(1);
            data = new Dictionary<string, object>();
            data.Add("message", string.Empty);
            data.Add("GiftNum", "1");
            data.Add("onConfirmLabel", Common.L("UI_Sure"));
            data.Add("onConfirm", (Action)(() =>
            {
                AudioManager.PlaySFX(SoundID.UI_close);    

                // Clearing the flag before the re-fetch lets the restarted coroutine update the
                // label again. The old coroutine keeps running until NewTimeStateCheck stops it.
                isCanOpen = false;
                NewTimeStateCheck();
            }));
            data.Add("dialogType", PublicDialogView.DialogType.Gift);
            data.Add("shouldShowMask", true);
            UIController.instance.Show<PublicDialogView>(data);
        }
        #endregion

        #region 通用方法
        /// <summary>
        /// Resets to the offline look with the button locked; NewTimeStateCheck must be called
        /// afterward to start a countdown.
        /// </summary>
        public void Show()
        {
            isCanOpen = false;
            myCollider.enabled = false;
            myCountDownLbl.gameObject.SetActive(false);
            myGiftSp.spriteName = "nowifi";
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
        #endregion

        #region 倒计时

        public void NewTimeStateCheck()
        {
            // Stopping by name matches StartCoroutine("TimeStampCoroutine"), so a re-check never
            // leaves two countdowns running.
            StopCoroutine("TimeStampCoroutine");
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                myCountDownLbl.gameObject.SetActive(false);
                myGiftSp.spriteName = "nowifi";
                return;
            }
            UIController.instance.Show<LoadingView>();
            HTTPRequest request = HTTPRequest.Create();
            request.url = "http://api.k780.com:88";
            request.wwwForm = new WWWForm();
            request.wwwForm.AddField("app", "life.time");
            request.wwwForm.AddField("appkey", "YOUR_APP_KEY");
            request.wwwForm.AddField("sign", "YOUR_SIGN");
            request.wwwForm.AddField("format", "json");
            request.onStateChanged += delegate (HTTPRequest.State s, HTTPRequest r)
            {
                if (s == HTTPRequest.State.ERROR || s == HTTPRequest.State.REQUEST_FAILED)
                {
                    UIController.instance.Hide<LoadingView>();

                    myCountDownLbl.gameObject.SetActive(false);
                    myGiftSp.spriteName = "nowifi";
                }
                else if (s == HTTPRequest.State.COMPLETED)
                {
                    UIController.instance.Hide<LoadingView>();
                    GiftTime timeResult = DataHelper.DeserializeJSON<GiftTime>(r.respondText);
                    // An error answer (a refused app key, a spent quota) carries no result.
                    if (timeResult.result == null)
                    {
                        myCountDownLbl.gameObject.SetActive(false);
                        myGiftSp.spriteName = "nowifi";
                        return;
                    }
                    nowTimestamp = timeResult.result.timestamp;
                    if (SerializeData.instance.hasKey(GiftTimeKey))
                    {
                        lastTimeStamp = int.Parse(SerializeData.instance.GetValue(GiftTimeKey));
                    }
                    else
                    {
                        // On the first run there is no stored claim, so the claim time becomes now
                        // and is saved; the first gift therefore also waits the full eight hours.
                        lastTimeStamp = nowTimestamp;
                        SaveNowTime();
                    }

                    StartCoroutine("TimeStampCoroutine");
                }
            };
            request.SendRequest();
        }

        IEnumerator TimeStampCoroutine()
        {
            myCountDownLbl.gameObject.SetActive(true);
            myGiftSp.spriteName = "frame";
            while (true)
            {
                // The timestamp ticks before the first display, so the label starts one second
                // below the fetched remaining time.
                nowTimestamp += 1;
                if (!isCanOpen)
                {
                    myCountDownLbl.text = GiftTimeToLable();
                    if (GiftLeftTime <= 0)
                    {
                        isCanOpen = true;
                        myCollider.enabled = true;
                        myCountDownLbl.gameObject.SetActive(false);
                        myGiftSp.spriteName = "open";
                    }
                }   
                // The loop runs until it is stopped by name or the object is deactivated, as Hide
                // does.
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Formats GiftLeftTime as zero-padded HH:MM:SS. For example, 800 seconds gives 800/3600 =
        /// 0 h, 800/60 = 13 min and 800 - 780 = 20 s, so "00:13:20".
        /// </summary>
        string GiftTimeToLable()
        {
            string ret = string.Empty;
            int time = GiftLeftTime;

            int hour = (time) / 3600;
            int minute = (time - hour * 3600) / 60;
            int second = time - hour * 3600 - minute * 60;

            ret += hour < 10 ? ("0" + hour.ToString()) : hour.ToString();
            ret += ":";
            ret += minute < 10 ? ("0" + minute.ToString()) : minute.ToString();
            ret += ":";
            ret += second < 10 ? ("0" + second.ToString()) : second.ToString();
            return ret;
        }

        public int GiftLeftTime
        {
            get{
                // Remaining seconds, clamped at 0. For example, last = 1000 and now = 29000 give
                // 28800 - 28000 = 800.
                return Math.Max(GiftTimeDis - (nowTimestamp - lastTimeStamp), 0);
            }
        }

        public void SaveNowTime()
        {
            // Stores nowTimestamp; the lastTimeStamp field only picks it up when NewTimeStateCheck
            // reads the key back.
            SerializeData.instance.SaveReach(GiftTimeKey, nowTimestamp.ToString());
        }

        private bool IsNewDay(string lastDayTime, string nowDayTime)
        {
            string[] lastDay = lastDayTime.Split(' ')[0].Split('-');
            string[] nowDay = nowDayTime.Split(' ')[0].Split('-');

            if (int.Parse(lastDay[0]) < int.Parse(nowDay[0])) return true;
            if (int.Parse(lastDay[1]) < int.Parse(nowDay[1])) return true;
            if (int.Parse(lastDay[2]) < int.Parse(nowDay[2])) return true;

            return false;
        }
        #endregion
    }

    /// <summary>
    /// JSON shape of the time service's answer. Only result.timestamp is read, and a null result is
    /// treated as a failure.
    /// </summary>
    public class GiftTime
    {
        public int success;
        public GiftTimeResult result;
    }
    public class GiftTimeResult
    {
        public int timestamp;
        public string datetime_1;
        public string datetime_2;
        public string week_1;
        public string week_2;
        public string week_3;
        public string week_4;
    }
