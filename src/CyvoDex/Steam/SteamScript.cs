/*
 * Wraps Steamworks for the game as one instance that survives scene loads and is reached through
 * Instance. Update polls until SteamManager reports Steam running. It then caches the player's
 * name, ID and avatar and asks for stats each frame until Steam accepts the request, and at that
 * point it queues lookups for four leaderboards whose handles are kept in static fields. Downloads
 * turn Steam entries into SteamUserData lists: leaderboardsData for paged views and the top lists
 * for each board. Paged downloads and uploads raise GameEvents so the UI can react. Stats,
 * achievements and score uploads are sent straight to Steam, and avatar textures come from
 * FormatAvatar.
 */
using CyvoDex.Systems;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
namespace CyvoDex.Steam
{
	/// <summary>
	/// One leaderboard row. Its avatar is either owned by the row, for paged downloads, and
	/// destroyed on the next download, or shared from the avatarImages cache, for top lists.
	/// </summary>
	public class SteamUserData
	{
		public int rank;
		public string name;
		public int value;
		public Texture2D avatar;
	}
	public class SteamScript : MonoBehaviour
	{
		protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
		protected Callback<UserStatsReceived_t> m_UserStatsReceived;
		public static SteamScript Instance;
		public string steamUserName;
		public Texture2D steamProfilePicture = null;
		public ulong steamID;
		protected bool requestedStats = false;
		public int notesAccomplishedStats = 0;
		public int objectsInBasket = 0;
		/// <summary>
		/// Board handles set by the find callbacks; until those arrive they hold the default value,
		/// and downloads or uploads made earlier pass that value to Steam.
		/// </summary>
		private static SteamLeaderboard_t arcadeEasyLeaderboard;
		private static SteamLeaderboard_t arcadeMediumLeaderboard;
		private static SteamLeaderboard_t arcadeHardLeaderboard;
		private static SteamLeaderboard_t totalDurosLeaderboard;
		/// <summary>
		/// Steam keeps the better of the stored and uploaded score, by the board's sort order.
		/// </summary>
		private const ELeaderboardUploadScoreMethod s_leaderboardMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
		protected Callback<AvatarImageLoaded_t> avatarImageCallback;
		private static CallResult<LeaderboardFindResult_t> m_findResultEasy = new CallResult<LeaderboardFindResult_t>();
		private static CallResult<LeaderboardFindResult_t> m_findResultMedium = new CallResult<LeaderboardFindResult_t>();
		private static CallResult<LeaderboardFindResult_t> m_findResultHard = new CallResult<LeaderboardFindResult_t>();
		private static CallResult<LeaderboardFindResult_t> m_findResultTotalDuros = new CallResult<LeaderboardFindResult_t>();
		private static CallResult<LeaderboardScoreUploaded_t> m_uploadResult = new CallResult<LeaderboardScoreUploaded_t>();
		/// <summary>
		/// Paged downloads share one CallResult, while top-entry downloads have one per board so
		/// all four can be pending at once.
		/// </summary>
		private static CallResult<LeaderboardScoresDownloaded_t> m_downloadResult = new CallResult<LeaderboardScoresDownloaded_t>();
		private static CallResult<LeaderboardScoresDownloaded_t> m_easyDownloadResult = new CallResult<LeaderboardScoresDownloaded_t>();
		private static CallResult<LeaderboardScoresDownloaded_t> m_mediumDownloadResult = new CallResult<LeaderboardScoresDownloaded_t>();
		private static CallResult<LeaderboardScoresDownloaded_t> m_hardDownloadResult = new CallResult<LeaderboardScoresDownloaded_t>();
		private static CallResult<LeaderboardScoresDownloaded_t> m_durosDownloadResult = new CallResult<LeaderboardScoresDownloaded_t>();
		/// <summary>
		/// Holds only the most recent call handle; each handle is bound to its CallResult straight
		/// after, so older values are not needed.
		/// </summary>
		private SteamAPICall_t hSteamAPICall;
		/// <summary>
		/// Large avatars by user, filled by GetLargeAvatar and OnAvatarImageLoaded, keeping the
		/// first texture per user. Top-list rows share these textures, and this class never
		/// destroys them.
		/// </summary>
		protected Dictionary<CSteamID, Texture2D> avatarImages = new Dictionary<CSteamID, Texture2D>();

		/// <summary>
		/// Rows of the last paged download, replaced by a new list on each success.
		/// </summary>
		public List<SteamUserData> leaderboardsData = new List<SteamUserData>();
		public List<SteamUserData> topEasyData = new List<SteamUserData>();
		public List<SteamUserData> topMediumData = new List<SteamUserData>();
		public List<SteamUserData> topHardData = new List<SteamUserData>();
		public List<SteamUserData> topDurosData = new List<SteamUserData>();
		public GameEvent onLeaderboardsLoaded;
		public GameEvent onLeaderboardsRequest;
		public GameEvent onLeaderboardsUpload;

		/// <summary>
		/// The first instance claims Instance and survives scene loads; any later one leaves
		/// Instance as it is.
		/// </summary>
		private void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
				DontDestroyOnLoad(this.gameObject);
			}
		}

		private void Start()
		{
			avatarImageCallback = Callback<AvatarImageLoaded_t>.Create(OnAvatarImageLoaded);
		}
		private void Update()
		{
			// Without Steam, the save file is read each frame until isSavegameLoaded reports it
			// done.
			if (!SteamManager.Initialized)
			{
				if(!SavegameManager.Instance.isSavegameLoaded)
				{
					SavegameManager.Instance.ReadSaveFile();
				}
				return;
			}
			// This block repeats every frame until RequestCurrentStats returns true, so the name,
			// avatar, callback registration and save-file read are all redone on each failed
			// attempt.
			if (!requestedStats)
			{
				// If Steam is not initialized
				if (!SteamManager.Initialized)
				{
					requestedStats = true;
					return;
				}
				steamUserName = SteamFriends.GetPersonaName();
				steamID = SteamUser.GetSteamID().m_SteamID;
				steamProfilePicture = GetMediumAvatar(SteamUser.GetSteamID());

				Debug.Log("Steam name " + steamUserName);
				m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
				m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

				// Leaderboard lookups only happen once the stats request is accepted. The stats
				// are read when they arrive, and the leaderboard handles fill in later through the
				// find callbacks.
				requestedStats = SteamUserStats.RequestCurrentStats();
				if (requestedStats)
				{
					hSteamAPICall = SteamUserStats.FindLeaderboard("arcade_records_easy");
					m_findResultEasy.Set(hSteamAPICall, OnLeaderboardEasyFindResult);
					hSteamAPICall = SteamUserStats.FindLeaderboard("arcade_records_medium");
					m_findResultMedium.Set(hSteamAPICall, OnLeaderboardMediumFindResult);
					hSteamAPICall = SteamUserStats.FindLeaderboard("arcade_records_hard");
					m_findResultHard.Set(hSteamAPICall, OnLeaderboardHardFindResult);
					hSteamAPICall = SteamUserStats.FindLeaderboard("total_duros_earned");
					m_findResultTotalDuros.Set(hSteamAPICall, OnLeaderboardTotalDurosFindResult);
				}
				SavegameManager.Instance.ReadSaveFile();
			}
		}
		/// <summary>
		/// The find callbacks store the handle without checking failure.
		/// </summary>
		private static void OnLeaderboardEasyFindResult(LeaderboardFindResult_t pCallback, bool failure)
		{
			arcadeEasyLeaderboard = pCallback.m_hSteamLeaderboard;
		}
		private static void OnLeaderboardMediumFindResult(LeaderboardFindResult_t pCallback, bool failure)
		{
			arcadeMediumLeaderboard = pCallback.m_hSteamLeaderboard;
		}
		private static void OnLeaderboardHardFindResult(LeaderboardFindResult_t pCallback, bool failure)
		{
			arcadeHardLeaderboard = pCallback.m_hSteamLeaderboard;
		}
		/// <summary>
		/// The last of the four lookups queued, so once its handle is in the others are too and
		/// onLeaderboardsLoaded is raised.
		/// </summary>
		private static void OnLeaderboardTotalDurosFindResult(LeaderboardFindResult_t pCallback, bool failure)
		{
			totalDurosLeaderboard = pCallback.m_hSteamLeaderboard;
			Instance.onLeaderboardsLoaded.Raise();
		}
		/// <summary>
		/// Runs whenever Steam delivers stats, including after ResetSteamAchievements asks again,
		/// and copies two integer stats into public fields.
		/// </summary>
		private void OnUserStatsReceived(UserStatsReceived_t pCallback)
		{
			SteamUserStats.GetStat("notes_accomplished_stats", out notesAccomplishedStats);
			SteamUserStats.GetStat("objects_in_basket", out objectsInBasket);
		}
		public void ResetSteamAchievements()
		{
			if (!SteamManager.Initialized)
			{
				return;
			}
			// Passing true also clears achievements; the new stats request then refreshes the
			// copied fields through OnUserStatsReceived.
			SteamUserStats.ResetAllStats(true);
			SteamUserStats.RequestCurrentStats();
		}

		/// <summary>
		/// Downloads the global range 0 to 3 for one board. That board's top list is emptied at
		/// once, so readers see no rows until OnTopLeaderboardRequested fills it once every avatar
		/// is ready. An enum value not listed starts no download.
		/// </summary>
		public void GetTopOfLeaderboard(ArcadeLeaderboards arcadeLeaderboard)
		{
			if (!SteamManager.Initialized)
			{
				return;
			}
			ELeaderboardDataRequest eLeaderboardDataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
			SteamLeaderboard_t leaderboard = totalDurosLeaderboard;
			switch (arcadeLeaderboard)
			{
				case ArcadeLeaderboards.EASY:
					leaderboard = arcadeEasyLeaderboard;
					topEasyData = new List<SteamUserData>();
					hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(leaderboard, eLeaderboardDataRequest, 0, 3);
					m_easyDownloadResult.Set(hSteamAPICall, OnTopLeaderboardRequested);
					break;
				case ArcadeLeaderboards.MEDIUM:
					leaderboard = arcadeMediumLeaderboard;
					topMediumData = new List<SteamUserData>();
					hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(leaderboard, eLeaderboardDataRequest, 0, 3);
					m_mediumDownloadResult.Set(hSteamAPICall, OnTopLeaderboardRequested);
					break;
				case ArcadeLeaderboards.HARD:
					leaderboard = arcadeHardLeaderboard;
					topHardData = new List<SteamUserData>();
					hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(leaderboard, eLeaderboardDataRequest, 0, 3);
					m_hardDownloadResult.Set(hSteamAPICall, OnTopLeaderboardRequested);
					break;
				case ArcadeLeaderboards.DUROS:
					leaderboard = totalDurosLeaderboard;
					topDurosData = new List<SteamUserData>();
					hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(leaderboard, eLeaderboardDataRequest, 0, 3);
					m_durosDownloadResult.Set(hSteamAPICall, OnTopLeaderboardRequested);
					break;
			}
		}

		/// <summary>
		/// Builds the list across frames, so two downloads for the same board can overlap, and
		/// whichever finishes last sets the list. The target list is chosen by comparing the
		/// returned board handle with the four stored handles.
		/// </summary>
		private async void OnTopLeaderboardRequested(LeaderboardScoresDownloaded_t pCallback, bool failure)
		{
			if (!failure)
			{
				List<SteamUserData> newTopData = new List<SteamUserData>();
				for (int i = 0; i < pCallback.m_cEntryCount; i++)
				{
					SteamUserData row = new SteamUserData();
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t leaderboardEntry, null, 0);
					row.rank = leaderboardEntry.m_nGlobalRank;
					row.name = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser);
					row.value = leaderboardEntry.m_nScore;
					GetLargeAvatar(leaderboardEntry.m_steamIDUser);
					// Waits across frames for OnAvatarImageLoaded or GetLargeAvatar to store this
					// user's avatar, asking Steam again each frame, so a load callback that never
					// arrives does not keep the loop waiting.
					while (!avatarImages.ContainsKey(leaderboardEntry.m_steamIDUser))
					{
						await Task.Yield();
						GetLargeAvatar(leaderboardEntry.m_steamIDUser);
					}
					// The texture is the cached one, shared with avatarImages.
					row.avatar = avatarImages.GetValueOrDefault(leaderboardEntry.m_steamIDUser);
					newTopData.Add(row);
				}
				if (pCallback.m_hSteamLeaderboard.m_SteamLeaderboard == arcadeEasyLeaderboard.m_SteamLeaderboard)
				{
					topEasyData = newTopData;
				}
				else if (pCallback.m_hSteamLeaderboard.m_SteamLeaderboard == arcadeMediumLeaderboard.m_SteamLeaderboard)
				{
					topMediumData = newTopData;
				}
				else if (pCallback.m_hSteamLeaderboard.m_SteamLeaderboard == arcadeHardLeaderboard.m_SteamLeaderboard)
				{
					topHardData = newTopData;
				}
				else if (pCallback.m_hSteamLeaderboard.m_SteamLeaderboard == totalDurosLeaderboard.m_SteamLeaderboard)
				{
					topDurosData = newTopData;
				}
				return;
			}
			else
			{
				Debug.LogError("Failure trying to " + pCallback.ToString());
			}
		}
		/// <summary>
		/// Steam raises this when an avatar that was not ready has loaded. Only the first texture
		/// per user is kept, whatever size was loaded.
		/// </summary>
		private void OnAvatarImageLoaded(AvatarImageLoaded_t callback)
		{
			if (!avatarImages.ContainsKey(callback.m_steamID))
			{
				avatarImages.Add(callback.m_steamID, FormatAvatar(callback.m_iImage));
			}
		}

		/// <summary>
		/// Turns a board, view and page into a request for five rows. The friends and around-player
		/// views map to their own Steam requests, and the global offset applies only when
		/// visibility matches neither case. Around-player page 2 asks for 8 to 12, and page -1 asks
		/// for -7 to -3.
		/// </summary>
		public void GetLeaderboard(ArcadeLeaderboards arcadeLeaderboard, ArcadeLeaderboardsVisibilty visibility, int currentPage)
		{
			if (!SteamManager.Initialized)
			{
				return;
			}
			ELeaderboardDataRequest eLeaderboardDataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;

			switch (visibility)
			{
				case ArcadeLeaderboardsVisibilty.FRIENDS:
					eLeaderboardDataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
					break;
				case ArcadeLeaderboardsVisibilty.GLOBALAROUNDUSER:
					eLeaderboardDataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
					break;
			}

			SteamLeaderboard_t leaderboard = totalDurosLeaderboard;
			switch (arcadeLeaderboard)
			{
				case ArcadeLeaderboards.EASY:
					leaderboard = arcadeEasyLeaderboard;
					break;
				case ArcadeLeaderboards.MEDIUM:
					leaderboard = arcadeMediumLeaderboard;
					break;
				case ArcadeLeaderboards.HARD:
					leaderboard = arcadeHardLeaderboard;
					break;
				case ArcadeLeaderboards.DUROS:
					leaderboard = totalDurosLeaderboard;
					break;
			}
			// Around-user mode takes offsets relative to the player. Page 0 asks for -2 to +2,
			// five rows centred on the player; page 1 asks for 3 to 7. Global ranks start at 1,
			// so there page 0 asks for 1 to 5.
			int rankOffset = eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal ? 3 : 0;
			hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(leaderboard, eLeaderboardDataRequest, (currentPage * 5) - 2 + rankOffset, (currentPage * 5) + 2 + rankOffset);
			m_downloadResult.Set(hSteamAPICall, OnLeaderBoardRequested);
		}

		private async void OnLeaderBoardRequested(LeaderboardScoresDownloaded_t pCallback, bool failure)
		{
			if (!failure)
			{
				// Replaced as a new list, so a caller still holding the old list keeps the old
				// rows; their avatar textures are destroyed.
				foreach (SteamUserData oldRow in leaderboardsData)
				{
					Destroy(oldRow.avatar);
				}
				leaderboardsData = new List<SteamUserData>();
				for (int i = 0; i < pCallback.m_cEntryCount; i++)
				{
					SteamUserData row = new SteamUserData();
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t leaderboardEntry, null, 0);
					row.rank = leaderboardEntry.m_nGlobalRank;
					row.name = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser);
					row.value = leaderboardEntry.m_nScore;
					// Gives each row a new texture that the row owns. An avatar Steam has not
					// loaded yet fails GetImageSize in FormatAvatar and comes back as a 0×0
					// texture.
					row.avatar = GetMediumAvatar(leaderboardEntry.m_steamIDUser);
					leaderboardsData.Add(row);
				}
				// Raised only on success; a failed download leaves the previous rows in place.
				onLeaderboardsRequest.Raise();
				return;
			}
			else
			{
				Debug.LogError("Failure trying to " + pCallback.ToString());
			}
		}

		/// <summary>
		/// StoreStats runs on every call, so each change is sent to Steam at once.
		/// </summary>
		public void SetStats(string statID, int value)
		{
			if (!SteamManager.Initialized)
			{
				return;
			}
			SteamUserStats.SetStat(statID, value);
			SteamUserStats.StoreStats();
		}
		/// <summary>
		/// Returns true whenever Steam is running, whatever SetAchievement reports.
		/// </summary>
		public bool UnlockAchievement(string achievementID)
		{
			if (!SteamManager.Initialized)
			{
				return false;
			}
			Debug.Log("[STEAM] Trying to unlock " + achievementID);
			SteamUserStats.SetAchievement(achievementID);
			SteamUserStats.StoreStats();
			return true;
		}
		public void UploadTotalDuros(int score)
		{
			if (!SteamManager.Initialized)
			{
				return;
			}
			// Always uploads to the total-duros board; this class sends no scores to the arcade
			// boards.
			hSteamAPICall = SteamUserStats.UploadLeaderboardScore(totalDurosLeaderboard, s_leaderboardMethod, score, null, 0);
			m_uploadResult.Set(hSteamAPICall, OnLeaderboardUploadResult);
		}

		/// <summary>
		/// Converts a Steam image handle into an RGBA32 texture without mipmaps, at four bytes per
		/// pixel, so a 64×64 avatar needs 16384 bytes. If the pixels can't be read, the texture
		/// keeps its size but gets no pixel data. If the size lookup fails, an error is logged and
		/// a 0×0 texture is returned.
		/// </summary>
		private Texture2D FormatAvatar(int FriendAvatar)
		{
			if (SteamUtils.GetImageSize(FriendAvatar, out uint Width, out uint Height) && Width > 0 && Height > 0)
			{
				byte[] Data = new byte[Width * Height * 4];
				Texture2D Texture = new Texture2D((int)Width, (int)Height, TextureFormat.RGBA32, false, true);

				if (SteamUtils.GetImageRGBA(FriendAvatar, Data, (int)(Width * Height * 4)))
				{
					Texture.LoadRawTextureData(Data);
					Texture.Apply();
				}
				return Texture;
			}
			else
			{
				Debug.LogError("Couldn't get avatar." + FriendAvatar);
			}
			return new Texture2D(0, 0);
		}
		public void GetLargeAvatar(CSteamID user)
		{
			int AvatarInt = SteamFriends.GetLargeFriendAvatar(user);
			// A value of -1 means Steam is still loading the image. Pumping callbacks lets
			// OnAvatarImageLoaded store it, and the wait loop in OnTopLeaderboardRequested checks
			// for it.
			if (AvatarInt == -1)
			{
				SteamAPI.RunCallbacks();
				return;
			}
			if (!avatarImages.ContainsKey(user))
			{
				avatarImages.Add(user, FormatAvatar(AvatarInt));
			}
		}
		/// <summary>
		/// Not cached: each call makes a new texture that the caller owns.
		/// </summary>
		public Texture2D GetMediumAvatar(CSteamID user)
		{
			int AvatarInt = SteamFriends.GetMediumFriendAvatar(user);
			return FormatAvatar(AvatarInt);
		}
		public Texture2D GetSmallAvatar(CSteamID user)
		{
			int AvatarInt = SteamFriends.GetSmallFriendAvatar(user);
			return FormatAvatar(AvatarInt);
		}
		/// <summary>
		/// Failed uploads raise no event and log nothing.
		/// </summary>
		private void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t pCallback, bool failure)
		{
			if (!failure)
			{
				onLeaderboardsUpload.Raise();
			}
		}

		/// <summary>
		/// Pauses the game when the overlay opens, if a PauseMenu exists; closing the overlay does
		/// nothing.
		/// </summary>
		private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
		{
			if (pCallback.m_bActive != 0)
			{
				if (FindObjectOfType<PauseMenu>() != null)
				{
					FindObjectOfType<PauseMenu>().PauseGame();
				}
			}
		}
	}
}
