// Stand-in for Unity's navigation (UnityEngine.AI: NavMesh, NavMeshAgent, NavMeshPath): a plain replacement for this
// project's tests in which the walkable surface is the plane y = NavMesh.height and paths are straight; not Unity's code.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
        public bool hit { get; internal set; }
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static NavMesh() => EngineLoop.Resetting += () => height = 0;
        public static float height { get; set; }
        internal static Vector3 OnPlane(Vector3 p) => new Vector3(p.x, height, p.z);

        /// <summary>
        /// areaMask is ignored, and only the vertical distance to the plane counts.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool found = System.Math.Abs(sourcePosition.y - height) <= maxDistance;
            hit = new NavMeshHit { position = found ? OnPlane(sourcePosition) : Vector3.zero, hit = found };
            return found;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { OnPlane(sourcePosition), OnPlane(targetPosition) };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    // Walks straight on the horizontal plane (its own height kept) toward the destination, turning to face it.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120f, stoppingDistance;
        public bool isStopped, updateRotation = true;
        public bool pathPending { get; private set; }
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }
        Vector3 target;

        public Vector3 destination { get => target; set => SetDestination(value); }
        /// <summary>
        /// True whenever the agent is active and enabled, wherever it stands; in Unity it is false
        /// when the agent is not placed on a NavMesh.
        /// </summary>
        public bool isOnNavMesh => isActiveAndEnabled;
        public float remainingDistance => pathPending ? float.PositiveInfinity : hasPath ? Flat(target - transform.position).magnitude : 0f;
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        public bool SetDestination(Vector3 position)
        {
            if (!isOnNavMesh) return false;
            target = NavMesh.OnPlane(position);
            pathPending = true;
            return true;
        }
        public void ResetPath() { pathPending = hasPath = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); return true; }
        internal override void EngineEnabledChanged() { if (!enabled) ResetPath(); }

        internal override void EngineUpdate(float dt, float unscaledDt)
        {
            velocity = Vector3.zero;
            if (!enabled) return;
            if (pathPending) { pathPending = false; hasPath = true; }
            if (!hasPath || isStopped || dt <= 0) return;
            Vector3 to = Flat(target - transform.position);
            float distance = to.magnitude;
            if (distance <= stoppingDistance || distance < 1e-4f) return;
            // Moves at full speed at once; Unity's agent speeds up by its acceleration and slows
            // near the end of the path when autoBraking is on.
            Vector3 step = to / distance * System.Math.Min(speed * dt, distance);
            transform.position += step;
            velocity = step / dt;
            if (updateRotation) transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(to), angularSpeed * dt);
        }
    }
}
