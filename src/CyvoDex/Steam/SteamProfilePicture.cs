/*
 * At Start, puts the player's cached Steam avatar into this object's RawImage; without an avatar,
 * the existing texture stays.
 */
using UnityEngine;
using UnityEngine.UI;
namespace CyvoDex.Steam
{
	public class SteamProfilePicture : MonoBehaviour
	{
		private void Start()
		{
			if (SteamScript.Instance.steamProfilePicture != null)
			{
				GetComponent<RawImage>().texture = SteamScript.Instance.steamProfilePicture;
			}
		}
	}
}
