/*
 * Small helpers shared by the holes, their sensors and the role controller: tag filtering and
 * distances on the ground plane, where y is ignored.
 */
using UnityEngine;

public class GameHelper
{
    // 碰撞体的Tag是否在列表中
    public static bool CheckTag(Collider collider, string[] tags)
    {
        for (int i = 0; i < tags.Length; i++)
        {
            if (collider.CompareTag(tags[i]))
            {
                return true;
            }
        }
        return false;
    }

    public static float SqrMagnitudeXZ(Vector3 v)
    {
        return v.x * v.x + v.z * v.z;
    }

    public static float MagnitudeXZ(Vector3 v)
    {
        return Mathf.Sqrt(SqrMagnitudeXZ(v));
    }
}
