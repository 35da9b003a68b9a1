/*
 * Tweens the local rotation to the finalRotation Euler angles over timeToRotate seconds with
 * DOTween, without a completion callback.
 */
using DG.Tweening;
using UnityEngine;
namespace CyvoDex.Utils
{
	public class Rotate : MonoBehaviour
	{
		[SerializeField] private Vector3 finalRotation;
		[SerializeField] public float timeToRotate;

		public void PerformRotation()
		{
			transform.DOLocalRotate(finalRotation, timeToRotate);
		}
	}
}
