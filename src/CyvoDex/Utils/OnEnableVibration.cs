using UnityEngine;
namespace CyvoDex.Utils
{
	public class OnEnableVibration : MonoBehaviour
	{
		[SerializeField] private float vibratePower = 0.1f;

		private void OnEnable()
		{
			// Same power on both motors. Vibration lasts while this object stays enabled, ten seconds
			// at most.
			GamepadManager.Instance.KeepVibrating(vibratePower, vibratePower);
		}

		private void OnDisable()
		{
			// Stops all vibration, including any started elsewhere while this object was enabled.
			GamepadManager.Instance.StopVibrating();
		}
	}
}
