/*
 * Editor gizmo that draws a cubic Bezier curve from source to target in cyan, plus straight lines
 * showing each end's handle. Bezier evaluates the curve at a parameter between 0 and 1. It is
 * static, so it can be called without the component.
 */
using UnityEngine;

public class BezierCurvy : MonoBehaviour
{
    public Vector3 handleIn, handleOut;
    public float handleInScale;

    public Transform target;
    public Transform source;

    void OnDrawGizmos()
    {
        if (target == null )
        {
            return;
        }
        if (source == null)
        {
            return;
        }
        Vector3 StartPoint = source.position;
        Gizmos.color = Color.cyan;

        // Steps t through 0.01, 0.02 and so on up to 1.00, starting at source.position. It draws
        // 100 segments, each beginning where the previous one ended.
        for (float i = 1; i <= 100; i++) //i:第几个控制顶点
        {
            float t = i / 100; //某一步骤长度

            //将中间的点计算出来
            Vector3 _FinalPoint = Bezier(
                source.position + source.TransformVector(handleIn),
                source.position,
                target.position,
                target.position + target.TransformVector(handleOut),
            t);

            Gizmos.DrawLine(StartPoint, _FinalPoint);
            Gizmos.DrawLine(source.position, source.position + handleIn);
            Gizmos.DrawLine(target.position, target.position + handleOut);
            StartPoint = _FinalPoint;
        }//for
    }//onGuDraw

    /// <summary>
    /// Cubic Bezier with control points P0, T0, T1 and P1 in that order, expanded into polynomial
    /// coefficients per axis and evaluated by Horner's rule. f = 0 gives P0 and f = 1 gives P1. f =
    /// 0.5 gives 0.125·P0 + 0.375·T0 + 0.375·T1 + 0.125·P1.
    /// </summary>
    public static Vector3 Bezier(Vector3 T0, Vector3 P0, Vector3 P1, Vector3 T1, float f)
    {
        double a = 3;
        double b = -3;
        double c = 3;
        double d = -6;
        double e = 3;
        double g = -3;
        double h = 3;

        // k1 is the cubic coefficient, k2 the square term, k3 the linear term and k4 the constant.
        double k1x = -P0.x + a * T0.x + b * T1.x + P1.x;
        double k2x = c * P0.x + d * T0.x + e * T1.x;
        double k3x = g * P0.x + h * T0.x;
        double k4x = P0.x;

        double k1y = -P0.y + a * T0.y + b * T1.y + P1.y;
        double k2y = c * P0.y + d * T0.y + e * T1.y;
        double k3y = g * P0.y + h * T0.y;
        double k4y = P0.y;

        double k1z = -P0.z + a * T0.z + b * T1.z + P1.z;
        double k2z = c * P0.z + d * T0.z + e * T1.z;
        double k3z = g * P0.z + h * T0.z;
        double k4z = P0.z;

        float x = (float)(((k1x * f + k2x) * f + k3x) * f + k4x);

        float y = (float)(((k1y * f + k2y) * f + k3y) * f + k4y);

        float z = (float)(((k1z * f + k2z) * f + k3z) * f + k4z);

        return new Vector3(x, y, z);
    }
}
