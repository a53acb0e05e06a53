// Stand-in for Simple Waypoint System (SWS): a path is the list of its waypoints' transforms.
// navMove (a walker on the navigation mesh) is only named by the game as a field's type.
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints;
    }

    public class navMove : MonoBehaviour { }
}
