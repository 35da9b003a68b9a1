/*
 * Tweens the local position to finalPosition over timeToMove seconds with DOTween and invokes
 * OnMoveEnded when the tween completes. SetFinalPosition changes the target for later moves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
namespace CyvoDex.Utils
{
	public class Move : MonoBehaviour
	{
		public UnityEvent OnMoveEnded;

		[SerializeField] protected Vector3 finalPosition;
		[SerializeField] public float timeToMove;

		public virtual void PerformMove()
		{
			transform.DOLocalMove(finalPosition, timeToMove).OnComplete(() => { OnMoveEnded.Invoke(); });
		}

		public void SetFinalPosition(Vector3 finalPosition)
		{
			this.finalPosition = finalPosition;
		}
	}
}
