/*
 * Plays a bird's flight after a delay. Each run of the coroutine waits offset seconds, then either
 * flies the bird to its target and hides it on arrival, or triggers the grounded animation. Start
 * runs it once with the initial flag, and startFly sets the flag and runs it again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BirdAI : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Transform target;

    public bool isFlying;
    public float offset;
    public float animDuration = 120;
    private static readonly int Flying = Animator.StringToHash("Flying");
    private static readonly int NotFlying = Animator.StringToHash("NotFlying");

    private void Start()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        StartCoroutine(StartAnimationCoroutine(offset));
    }

    private IEnumerator StartAnimationCoroutine(float offset)
    {
        yield return new WaitForSeconds(offset);
        if (isFlying)
        {
            // Moves the target under the bird's parent so that, if it sits beneath the bird, it
            // does not travel with the bird during the tween.
            target.SetParent(transform.parent);
            animator.SetTrigger(Flying);
            transform.LookAt(target);
            // DOTween move lasting animDuration seconds; the bird object is deactivated once it
            // arrives.
            transform.DOMove(target.position, animDuration).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        } 
        else
        {
            animator.SetTrigger(NotFlying);
        }
    }

    public void startFly() {
        isFlying = true;
        StartCoroutine(StartAnimationCoroutine(this.offset));
    }
}
