/*
 * At Start, writes the player's cached Steam persona name into this object's TextMeshPro text.
 * When no name is cached, it enables a LocalizeStringEvent instead, and a name cached later is not
 * picked up.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
namespace CyvoDex.Steam
{
	public class SteamName : MonoBehaviour
	{
		private void Start()
		{
			if (string.IsNullOrEmpty(SteamScript.Instance.steamUserName))
			{
				if(TryGetComponent(out LocalizeStringEvent localise))
				{
					localise.enabled = true;
				}
			}
			else
			{
				if (TryGetComponent(out TextMeshProUGUI textMeshPro))
				{
					textMeshPro.text = SteamScript.Instance.steamUserName;
				}
			}
		}
	}
}
