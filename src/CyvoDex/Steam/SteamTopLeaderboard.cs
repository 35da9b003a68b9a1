/*
 * Fills a top-of-leaderboard panel from Steam data. Start waits half a second of real time, then
 * waits frame by frame until the Steam singleton exists. It then requests the chosen leaderboard
 * and starts a coroutine that polls the singleton's list for that board every 0.2 s. Once the list
 * has entries, each child line is filled with an avatar, name, rank and value, and the panel
 * canvas is shown.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CyvoDex.Steam
{
    public class SteamTopLeaderboard : MonoBehaviour
    {
        public ArcadeLeaderboards leaderboardToShow;
        public Canvas canvas;

        protected SteamLeaderboardLine[] frames;
        /// <summary>
        /// Set once data has been shown; it ends the polling loop.
        /// </summary>
        protected bool dataRequested;

        private void Awake()
        {
            frames = GetComponentsInChildren<SteamLeaderboardLine>();
        }

        private IEnumerator Start()
        {
            // A realtime wait, so a zero time scale does not delay the request.
            yield return new WaitForSecondsRealtime(0.5f);
            while (SteamScript.Instance == null)
            {
                yield return new WaitForEndOfFrame();
            }

            RequestData();
        }

        public void RequestData()
        {
            SteamScript.Instance.GetTopOfLeaderboard(leaderboardToShow);
            StartCoroutine(CheckCoroutine());
        }

        private IEnumerator CheckCoroutine()
        {
            List<SteamUserData> data = null;
            while(dataRequested == false)
            {
                switch (leaderboardToShow)
                {
                    case ArcadeLeaderboards.EASY:
                        data = SteamScript.Instance.topEasyData;
                        break;
                    case ArcadeLeaderboards.MEDIUM:
                        data = SteamScript.Instance.topMediumData;
                        break;
                    case ArcadeLeaderboards.HARD:
                        data = SteamScript.Instance.topHardData;
                        break;
                    case ArcadeLeaderboards.DUROS:
                        data = SteamScript.Instance.topDurosData;
                        break;
                }

                // An empty list means the results have not arrived yet, so polling continues.
                if(data.Count > 0)
                {
                    dataRequested = true;
                    PropageData(data);
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

        private void PropageData(List<SteamUserData> userData)
        {
            for (int i = 0; i < frames.Length && i < userData.Count; i++)
            {
                frames[i].canvas.enabled = true;
                frames[i].avatar.texture = userData[i].avatar;
                frames[i].userName.text = userData[i].name;
                frames[i].rank.text = "#" + userData[i].rank.ToString();
                frames[i].value.text = userData[i].value.ToString();
            }

            canvas.enabled = true;
        }
    }
}
