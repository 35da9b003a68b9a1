/*
 * Holds the UI references for one leaderboard row, which SteamArcadeStats fills in after it
 * instantiates the prefab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace CyvoDex.Steam
{
	public class SteamLeaderboardLine : MonoBehaviour
	{
		public Canvas canvas;
		public TextMeshProUGUI rank;
		public TextMeshProUGUI userName;
		public TextMeshProUGUI value;
		public RawImage avatar;
	}
}
