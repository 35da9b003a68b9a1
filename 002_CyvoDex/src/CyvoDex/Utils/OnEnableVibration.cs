using UnityEngine;
namespace CyvoDex.Utils
{
	public class OnEnableVibration : MonoBehaviour
	{
		[SerializeField] private float vibratePower = 0.1f;

		private void OnEnable()
		{
			// Same power on both motors. Vibration lasts for as long as this object stays enabled.
			GamepadManager.Instance.KeepVibrating(vibratePower, vibratePower);
		}

		private void OnDisable()
		{
			// Stops all vibration, including any started elsewhere while this object was enabled.
			GamepadManager.Instance.StopVibrating();
		}
	}
}
