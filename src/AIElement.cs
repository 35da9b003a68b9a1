/*
 * Drives a NavMesh creature that idles, wanders and flees from the player, and takes damage from
 * hits. Update picks the state each frame: a visible player within range starts scare mode, an
 * idle creature starts a coroutine that may begin a patrol, and a patrolling or scared one drops
 * back to idle on arrival. FixedUpdate supplies the line-of-sight flag that Update reads.
 * Collisions and laser particles subtract health through ApplyDamage, which also plays sounds and
 * triggers fleeing. Once health reaches zero, OnDeath runs a single time for subclasses to extend.
 */
using System.Collections;
using System.Collections.Generic;
using CyvoDex.Player;
using CyvoDex.Systems;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class AIElement : MonoBehaviour
{
    /// <summary>
    /// Current navigation target; the scared check in Update measures it against the player's
    /// position to decide whether the escape point is still too close.
    /// </summary>
    public Vector3 destination;
    public AIStatus status;
    public float scareSpeed;
    public float patrolSpeed;
    /// <summary>
    /// Radius that both starts a scare and limits the sight raycast; a scared creature keeps
    /// re-fleeing while its destination lies within 1.5 times this value of the player.
    /// </summary>
    public float scareDistance;
    public bool isScareFromPlayer;

    public float health = 100f;
    public List<AudioClip> onHitSound;
    public List<AudioClip> onScareSound;
    public List<AudioClip> onIdleSound;
    public List<AudioClip> onDeathSound;

    /// <summary>
    /// Cleared by OnDeath so the death handling in Update runs only once after health drops to zero
    /// or below.
    /// </summary>
    public bool alive = true;
    protected WalkingMovement player;
    protected NavMeshAgent agent;
    protected AudioSource audioSource;
    /// <summary>
    /// Set for half a second by SoundCoroutine; hit, scare and death sounds are skipped while it is
    /// true so clips do not stack.
    /// </summary>
    protected bool isSoundPlaying;
    protected bool seeingPlayer;
    protected NavMeshPath navMeshPath;
    protected IEnumerator startPatrollingCoroutine;
    /// <summary>
    /// Object whose collision delivered the killing blow; only OnCollisionEnter sets it, so a laser
    /// kill leaves it null.
    /// </summary>
    protected GameObject killedBy;

    public float runawayDistance = 15f;

    protected virtual void Awake()
    {
        player = FindObjectOfType<WalkingMovement>();
        agent = GetComponent<NavMeshAgent>();
        audioSource = GetComponent<AudioSource>();
        navMeshPath = new NavMeshPath();
    }

    protected virtual void Update()
    {
        if (health > 0)
        {
            // Example with scareDistance 10: a calm creature reacts when the player is under 10
            // units away, while a scared one picks a new escape point only if its current
            // destination is under 15 units from the player. Either way the raycast in FixedUpdate
            // must also have seen the player.
            if ((status != AIStatus.SCARED && Vector3.Distance(player.transform.position, gameObject.transform.position) < scareDistance) ||
                (status == AIStatus.SCARED && Vector3.Distance(destination, player.transform.position) < scareDistance * 1.5f))
            {
                if (seeingPlayer)
                {
                    ScareMode();
                }
            }

            if (status == AIStatus.IDLE)
            {
                if (startPatrollingCoroutine == null)
                {
                    // The stored enumerator guards against a second patrol-start coroutine; the
                    // coroutine clears it when done, and StopCoroutines clears it when a scare
                    // interrupts.
                    startPatrollingCoroutine = StartPatrolCoroutine();
                    StartCoroutine(startPatrollingCoroutine);
                }
            }
            else
            {
                // Patrol and scared states fall back to idle once the agent reaches its destination,
                // which then starts patrolling on the next frame.
                if (!agent.pathPending)
                {
                    if (agent.remainingDistance <= agent.stoppingDistance)
                    {
                        IdleMode();
                    }
                }
            }
        }
        else
        {
            if (alive)
                OnDeath();
        }
    }

    private void FixedUpdate()
    {
        if (health > 0)
        {
            seeingPlayer = false;

            RaycastHit hit;
            // The ray stops at the first collider within scareDistance, so any object between the
            // creature and the player blocks sight.
            if (Physics.Raycast(transform.position, player.transform.position - transform.position, out hit, scareDistance))
            {
                if (hit.collider.gameObject.tag.Equals("Player"))
                {
                    seeingPlayer = true;
                }
            }
        }
    }

    protected IEnumerator StartPatrolCoroutine()
    {
        // Integer Random.Range excludes the upper bound, so this wait is always one second.
        yield return new WaitForSeconds(Random.Range(1, 2));
        // Values 0 to 50 out of 0 to 99 pass, a 51 percent chance to start patrolling; otherwise
        // the creature stays idle and Update schedules another try.
        if (Random.Range(0, 100) <= 50)
        {
            PatrolMode();
        }

        // Only 0 and 1 pass, so an idle sound plays on about 2 percent of tries.
        if (Random.Range(0, 100) <= 1)
            audioSource.PlayOneShot(onIdleSound[Random.Range(0, onIdleSound.Count)]);

        startPatrollingCoroutine = null;
    }

    protected virtual void OnDeath()
    {
        alive = false;
    }

    protected void IdleMode()
    {
        status = AIStatus.IDLE;
        agent.speed = patrolSpeed;
    }

    protected void PatrolMode()
    {
        status = AIStatus.PATROL;
        agent.speed = patrolSpeed;
        // Aims up to 5 units away in any direction; RandomPointInNavMesh then offsets it by up to
        // 4 more units and snaps it onto the mesh.
        var wanderTarget = transform.position + Random.insideUnitSphere * 5f;

        RandomPointInNavMesh(wanderTarget, 4f, out var result);
        NavMesh.CalculatePath(this.transform.position, result, NavMesh.AllAreas, navMeshPath);
        destination = result;
        agent.SetDestination(destination);

        // If the first point cannot be fully reached over the mesh, one more random point is
        // sampled around the same wander target and replaces the destination.
        if (navMeshPath.status != NavMeshPathStatus.PathComplete)
        {
            RandomPointInNavMesh(wanderTarget, 4f, out result);
            NavMesh.CalculatePath(this.transform.position, result, NavMesh.AllAreas, navMeshPath);
            destination = result;
            agent.SetDestination(destination);
        }

        Debug.DrawLine(this.transform.position, destination, Color.white, 2f);
    }

    protected void StopCoroutines()
    {
        if (startPatrollingCoroutine != null)
        {
            StopCoroutine(startPatrollingCoroutine);
            startPatrollingCoroutine = null;
        }
    }

    protected void ScareMode()
    {
        status = AIStatus.SCARED;
        agent.speed = scareSpeed;
        // Cancels a pending patrol start so it cannot switch the fleeing creature back to patrol.
        StopCoroutines();

        // Random.Range(0, 10) returns 9 one time in ten, so a scare sound plays about that often.
        if (!isSoundPlaying && Random.Range(0, 10) >= 9)
        {
            StartCoroutine(SoundCoroutine());
            audioSource.PlayOneShot(onScareSound[Random.Range(0, onScareSound.Count)]);
        }

        LookForAPlaceToRunaway();
    }

    private IEnumerator SoundCoroutine()
    {
        isSoundPlaying = true;
        yield return new WaitForSeconds(0.5f);
        isSoundPlaying = false;
    }

    private void OnParticleCollision(GameObject particleHolderObject)
    {
        if (particleHolderObject.tag == "LaserBullet")
        {
            // With the default health of 100, a single laser hit kills from full health.
            ApplyDamage(100f);
            if (this.health <= 0)
            {
                AchievementsManager.Instance.UnlockAchievement("achievement32");
            }
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (!alive)
        {
            return;
        }
        // Impact speed is the damage: a 25 m/s hit removes 25 health and, being above 20, plays a
        // hit sound.
        ApplyDamage(other.relativeVelocity.magnitude);
        if (this.health <= 0)
        {
            killedBy = other.gameObject;
        }
    }

    private void ApplyDamage(float damage)
    {
        this.health -= damage;
        // A lethal blow plays only the death sound and returns early, so a dying creature does not
        // enter scare mode; the switch to dead happens in Update.
        if (this.health <= 0)
        {
            if (!isSoundPlaying)
            {
                StartCoroutine(SoundCoroutine());
                audioSource.PlayOneShot(onDeathSound[Random.Range(0, onDeathSound.Count)]);
            }
            return;
        }

        if (damage > 20f && !isSoundPlaying)
        {
            StartCoroutine(SoundCoroutine());
            audioSource.PlayOneShot(onHitSound[Random.Range(0, onHitSound.Count)]);
        }

        // Only a calm creature is scared here; an already fleeing one keeps its current escape
        // point.
        if (status != AIStatus.SCARED)
        {
            ScareMode();
        }
    }

    protected void LookForAPlaceToRunaway()
    {
        var newTransform = Vector3.zero;
        var origin = transform.position;
        var furthestPosition = player.transform.position;
        // Samples ten candidate points within runawayDistance of the creature and keeps the one
        // farthest from the player. The search starts from the player's own position, at distance
        // zero, so any point found on the mesh beats it.
        for (var i = 0; i < 10; i++)
        {
            if (RandomPointInNavMesh(origin + Random.insideUnitSphere * runawayDistance, 4f, out newTransform) &&
                Vector3.Distance(newTransform, player.transform.position) > Vector3.Distance(furthestPosition, player.transform.position))
            {
                furthestPosition = newTransform;
            }
        }

        // Still equal to the player's position means no sample succeeded, so the destination is
        // left unchanged.
        if (furthestPosition != player.transform.position)
        {
            destination = furthestPosition;
            agent.SetDestination(destination);
            Debug.DrawLine(origin, destination, Color.red, 2f);
            return;
        }
        Debug.Log(gameObject.name + " couldn't find a proper place to runaway");
    }

    /// <summary>
    /// Snaps center to the nearest NavMesh point within range, returning false and Vector3.zero
    /// when none exists.
    /// </summary>
    public static bool ClosestPointInNavMesh(Vector3 center, float range, out Vector3 result)
    {
        for (var i = 0; i < 30; i++)
        {
            if (NavMesh.SamplePosition(center, out var hit, range, NavMesh.AllAreas))
            {
                result = hit.position;
                return true;
            }
        }

        Debug.Log("Zero");
        result = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Tries up to 30 random points within range of center and returns the first that lies within 1
    /// unit of the NavMesh, snapped onto it; on failure it returns false with Vector3.zero.
    /// </summary>
    public static bool RandomPointInNavMesh(Vector3 center, float range, out Vector3 result)
    {
        for (var i = 0; i < 30; i++)
        {
            var randomPoint = center + Random.insideUnitSphere * range;
            if (NavMesh.SamplePosition(randomPoint, out var hit, 1f, NavMesh.AllAreas))
            {
                result = hit.position;
                return true;
            }
        }

        result = Vector3.zero;
        return false;
    }
}
