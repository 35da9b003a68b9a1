/*
 * Rat creature built on AIElement that becomes a carryable object when killed. OnDeath, run once
 * from the base Update, awards achievements by the killing object's name or tag, turns off the
 * animator, shows the head and tail objects, spawns a stun effect that follows the rat, and hands
 * movement from the NavMesh agent to the Rigidbody with Picker enabled. Update shows the stun
 * effect only while the dead rat is not held, and OnRatReturned ends pickup and records the
 * return.
 */
using CyvoDex.Systems;
using UnityEngine;
using UnityEngine.AI;

public class Rat : AIElement
{
    public GameObject stunAnimation;
    protected StunPosition stunAnimationClone;
    protected Picker picker;

    [SerializeField]
    protected GameObject head;
    [SerializeField]
    protected GameObject tail;
    [SerializeField]
    protected Animator ratAnimator;
    [SerializeField]
    private GameEvent onRatStunnedByCart;

    protected override void Awake()
    {
        base.Awake();

        picker = GetComponent<Picker>();
    }

    protected override void OnDeath()
    {
        base.OnDeath();

        // killedBy is set only by collisions, so a rat killed by a laser skips these rewards.
        if (killedBy != null)
        {
            // Name checks use substring matching, so any object whose name contains the word
            // counts.
            if (killedBy.name.Contains("Crowbar"))
            {
                AchievementsManager.Instance.IncrementAchievement("achievement1");
            }

            if (killedBy.name.Contains("GamingMouse"))
            {
                AchievementsManager.Instance.UnlockAchievement("achievement21");
            }

            if (killedBy.tag.Equals("Cart"))
            {
                onRatStunnedByCart.Raise();
                GamepadManager.Instance.ShortVibration();
            }
        }
        ratAnimator.enabled = false;
        head.SetActive(true);
        tail.SetActive(true);

        stunAnimationClone = Instantiate(stunAnimation).GetComponent<StunPosition>();
        stunAnimationClone.ratTransform = transform;
        GetComponent<NavMeshAgent>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        GetComponent<Picker>().enabled = true;
    }

    protected override void Update()
    {
        base.Update();

        // The stun clone exists only after OnDeath, so it is touched only when the rat is dead.
        if (!alive && picker.isHold)
        {
            stunAnimationClone.gameObject.SetActive(false);
        }
        else if (!alive)
        {
            stunAnimationClone.gameObject.SetActive(true);
        }
    }

    public void OnRatReturned()
    {
        GetComponent<Picker>().enabled = false;
        AchievementsManager.Instance.IncrementAchievement("achievement3");
        SavegameManager.Instance.IncrementStat("rats_returned", 1, true);
    }
}
