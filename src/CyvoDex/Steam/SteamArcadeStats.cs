/*
 * Drives the arcade leaderboard panel. Buttons pick a board and either a friends view or a view
 * around the player, and the panel pages through the rows five at a time. Requests go to
 * SteamScript.Instance.GetLeaderboard with the current board, view and page, and while a request
 * is pending a spinner replaces the panel. OnDataReceived then rebuilds the rows from
 * SteamScript.Instance.leaderboardsData. The around-player view shows the list as Steam delivered
 * it, while the friends view slices the list locally by page. Every board or view change goes
 * through ResetAndRefresh, which waits briefly and returns to page 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
namespace CyvoDex.Steam
{
	public class SteamArcadeStats : MonoBehaviour
	{
		protected ArcadeLeaderboards currentLeaderboard;
		protected ArcadeLeaderboardsVisibilty currentVisibility = ArcadeLeaderboardsVisibilty.GLOBALAROUNDUSER;
		public int currentPage = 0;
		public TextMeshProUGUI visibility;
		public TextMeshProUGUI leaderboard;
		public Transform panelParent;
		public GameObject steamLeaderboardLine;
		public Color meColor;
		public GameObject spinAnimator;

		/// <summary>
		/// Holds the rows shown by the last render; OnDataReceived compares names against it to
		/// spot an around-player page that did not move.
		/// </summary>
		protected List<SteamUserData> previousData = new List<SteamUserData>();

		private void Start()
		{
			// Relies on SteamScript.Instance already being assigned.
			if (SteamScript.Instance.leaderboardsData != null)
			{
				RequestData();
			}
		}
		public void ShowFriends()
		{
			currentVisibility = ArcadeLeaderboardsVisibilty.FRIENDS;
			visibility.text = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "oldpc_friend");
			// The label changes at once, while the new download starts only after
			// ResetAndRefresh's delay.
			StartCoroutine(ResetAndRefresh());
		}
		public void ShowGlobal()
		{
			currentVisibility = ArcadeLeaderboardsVisibilty.GLOBALAROUNDUSER;
			visibility.text = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "oldpc_global");
			StartCoroutine(ResetAndRefresh());
		}
		public void ShowEasy()
		{
			currentLeaderboard = ArcadeLeaderboards.EASY;
			leaderboard.text = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "oldpc_easy");
			StartCoroutine(ResetAndRefresh());
		}
		public void ShowMedium()
		{
			currentLeaderboard = ArcadeLeaderboards.MEDIUM;
			leaderboard.text = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "oldpc_medium");
			StartCoroutine(ResetAndRefresh());
		}
		public void ShowHard()
		{
			currentLeaderboard = ArcadeLeaderboards.HARD;
			leaderboard.text = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "oldpc_hard");
			StartCoroutine(ResetAndRefresh());
		}
		public void ShowDuros()
		{
			currentLeaderboard = ArcadeLeaderboards.DUROS;
			leaderboard.text = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "oldpc_duros");
			StartCoroutine(ResetAndRefresh());
		}
		/// <summary>
		/// In the around-player view each page is a new download. In the friends view the list
		/// already downloaded is sliced again, and paging past its end makes OnDataReceived start
		/// over at page 0.
		/// </summary>
		public void NextPage()
		{
			currentPage++;
			if(currentVisibility == ArcadeLeaderboardsVisibilty.GLOBALAROUNDUSER)
			{
				RequestData();
			}
			else
			{
				OnDataReceived();
			}
		}
		public void PreviousPage()
		{
			currentPage--;
			if (currentVisibility == ArcadeLeaderboardsVisibilty.GLOBALAROUNDUSER)
			{
				RequestData();
			}
			else
			{
				// Keeps the friends page at 0 or above: from page 0, currentPage becomes -1, and
				// Mathf.Clamp(-1, 0, -1) returns 0 because the lower bound is tested first. The
				// around-player view has no floor, so a negative page asks for rows above the
				// player.
				currentPage = Mathf.Clamp(currentPage, 0, currentPage);
				OnDataReceived();
			}
		}
		/// <summary>
		/// Hides the panel behind the spinner, waits a quarter second unaffected by Time.timeScale,
		/// then requests page 0.
		/// </summary>
		private IEnumerator ResetAndRefresh()
		{
			spinAnimator.SetActive(true);
			panelParent.gameObject.SetActive(false);
			yield return new WaitForSecondsRealtime(0.25f);
			currentPage = 0;
			RequestData();
		}

		/// <summary>
		/// The around-player list already holds one page from Steam and is returned whole. The
		/// friends list is sliced five rows at a time: page 2 takes indexes 10 to 14, keeping only
		/// those below the list's count, so a short last page has fewer rows and a page past the
		/// end is empty.
		/// </summary>
		private List<SteamUserData> GetRows()
		{
			if(currentVisibility == ArcadeLeaderboardsVisibilty.GLOBALAROUNDUSER)
			{
				return SteamScript.Instance.leaderboardsData;
			}

			List<SteamUserData> rows = new List<SteamUserData>();
			int minIndex = currentPage * 5;
			// The clamps keep the start at 0 or above and the end at 5 or above.
			minIndex = Mathf.Clamp(minIndex, 0, minIndex);

			int maxIndex = currentPage * 5 + 5;
			maxIndex = Mathf.Clamp(maxIndex, 5, maxIndex);

			for (int i = minIndex; i < maxIndex; i++)
			{
				if (i < SteamScript.Instance.leaderboardsData.Count)
				{
					rows.Add(SteamScript.Instance.leaderboardsData[i]);
				}
			}
			return rows;
		}
		/// <summary>
		/// The reply arrives later through SteamScript; the panel stays hidden until OnDataReceived
		/// runs.
		/// </summary>
		public void RequestData()
		{
			spinAnimator.SetActive(true);
			panelParent.gameObject.SetActive(false);
			SteamScript.Instance.GetLeaderboard(currentLeaderboard, currentVisibility, currentPage);
		}

		/// <summary>
		/// Lists are equal when they have the same length and the same names in the same order;
		/// rank, score and avatar are ignored.
		/// </summary>
		protected bool SameData(List<SteamUserData> a, List<SteamUserData> b)
		{
			if (a.Count != b.Count)
			{
				return false;
			}
			for (int i = 0; i < a.Count; i++)
			{
				if (!a[i].name.Equals(b[i].name))
				{
					return false;
				}
			}
			return true;
		}
		public void OnDataReceived()
		{
			spinAnimator.SetActive(false);
			panelParent.gameObject.SetActive(true);
			// Destroy takes effect at the end of the frame, so the old rows and the new ones are
			// never both visible after this frame.
			foreach (Transform child in panelParent)
			{
				Destroy(child.gameObject);
			}
			List<SteamUserData> rows = GetRows();
			// A friends page past the end of the list shows nothing, so the view restarts at page
			// 0 with a fresh download.
			if (currentVisibility == ArcadeLeaderboardsVisibilty.FRIENDS && rows.Count == 0 && currentPage != 0)
			{
				StartCoroutine(ResetAndRefresh());
				return;
			}
			// A later around-player page whose names match what is already shown is taken as the
			// end of the board, and the view goes back to page 0.
			if (currentVisibility == ArcadeLeaderboardsVisibilty.GLOBALAROUNDUSER && SameData(rows, previousData) && rows.Count > 0  && currentPage != 0)
			{
				previousData = rows;
				StartCoroutine(ResetAndRefresh());
				return;
			}

			foreach (var item in rows)
			{
				var steamLeaderboardLine = Instantiate(this.steamLeaderboardLine, panelParent).GetComponent<SteamLeaderboardLine>();
				steamLeaderboardLine.rank.text = item.rank.ToString();
				steamLeaderboardLine.userName.text = item.name;
				steamLeaderboardLine.value.text = item.value.ToString();
				steamLeaderboardLine.avatar.texture = item.avatar;
				// The player's row is found by persona name, so any entry with the same name is
				// coloured too.
				if (item.name.Equals(SteamScript.Instance.steamUserName))
				{
					steamLeaderboardLine.rank.color = meColor;
					steamLeaderboardLine.userName.color = meColor;
					steamLeaderboardLine.value.color = meColor;
				}
			}
			previousData = rows;
		}
	}
}
