// Stand-in for Simple Waypoint System (SWS): splineMove walks its path's waypoints in straight
// lines at its speed (units per second), from startPoint (backwards through the list when
// reverse), then on from the last waypoint to the first (loop) or back and forth (pingPong).
// It moves the object's position only.
using DG.Tweening;
using UnityEngine;

namespace SWS
{
    public class splineMove : MonoBehaviour
    {
        public enum LoopType { loop, pingPong }

        public PathManager pathContainer;
        public bool onStart;
        public bool moveToPath;
        public bool reverse;
        public int startPoint;
        public float speed = 5;
        public LoopType loopType;
        public PathType pathType;

        int m_Next = -1;    // the waypoint it walks to; -1 when stopped
        int m_Step;         // +1 or -1 through the list
        bool m_Paused;
        float m_ResumeIn;   // seconds left of a timed pause

        void Start()
        {
            if (onStart && pathContainer != null) StartMove();
        }

        /// <summary>Takes another path and starts walking it.</summary>
        public void SetPath(PathManager newPath)
        {
            pathContainer = newPath;
            StartMove();
        }

        /// <summary>Walks from startPoint: first from where the object is when moveToPath, else from the point at once.</summary>
        public void StartMove()
        {
            Stop();
            if (pathContainer == null || pathContainer.waypoints.Length == 0) return;
            m_Step = reverse ? -1 : 1;
            m_Next = Mathf.Clamp(startPoint, 0, pathContainer.waypoints.Length - 1);
            if (moveToPath) return;
            transform.position = Waypoint(m_Next);
            m_Next = Following(m_Next);
        }

        /// <summary>Stops walking, keeping the progress; after 'seconds' (when above 0) it walks on by itself.</summary>
        public void Pause(float seconds)
        {
            if (m_Next < 0) return;
            m_Paused = true;
            m_ResumeIn = seconds;
        }

        public void Resume() => m_Paused = false;

        /// <summary>Stops walking and forgets the progress.</summary>
        public void Stop()
        {
            m_Next = -1;
            m_Paused = false;
        }

        Vector3 Waypoint(int i) => pathContainer.waypoints[i].position;

        int Following(int i)
        {
            int count = pathContainer.waypoints.Length, next = i + m_Step;
            if (next >= 0 && next < count) return next;
            if (loopType == LoopType.loop) return (next + count) % count;
            m_Step = -m_Step;
            return Mathf.Clamp(i + m_Step, 0, count - 1);
        }

        void Update()
        {
            if (m_Next < 0) return;
            if (m_Paused)
            {
                if (m_ResumeIn <= 0 || (m_ResumeIn -= Time.deltaTime) > 0) return;
                m_Paused = false;
            }
            if (pathContainer == null) { Stop(); return; }
            float travel = speed * Time.deltaTime;
            // At most one lap of waypoints a frame, so a path whose points coincide can't spin forever.
            for (int hops = 0; hops <= pathContainer.waypoints.Length; hops++)
            {
                Vector3 pos = transform.position, goal = Waypoint(m_Next);
                float gap = Vector3.Distance(pos, goal);
                if (gap > travel)
                {
                    transform.position = pos + (goal - pos) * (travel / gap);
                    return;
                }
                transform.position = goal;
                travel -= gap;
                m_Next = Following(m_Next);
            }
        }
    }
}
