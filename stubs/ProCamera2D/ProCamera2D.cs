// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): a camera that follows its first
// target. Each LateUpdate it puts itself, on its two movement axes, at the target's position plus
// the target's offset, as far as the target's influence pulls it (1: all the way); the third axis
// is left as it is, so the game may move it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>The axes the camera moves on, horizontal then vertical: XY for 2D, XZ for top-down 3D.</summary>
    public enum MovementAxis { XY, XZ, YZ }

    [Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1;
        public float TargetInfluenceV = 1;
        public Vector2 TargetOffset;
    }

    public class ProCamera2D : MonoBehaviour
    {
        public MovementAxis Axis = MovementAxis.XY;
        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        /// <summary>Adds a target; its influence grows from 0 to the given values over duration seconds.</summary>
        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f,
            float duration = 0f, Vector2 targetOffset = default(Vector2))
        {
            var target = new CameraTarget
            {
                TargetTransform = targetTransform,
                TargetInfluenceH = targetInfluenceH,
                TargetInfluenceV = targetInfluenceV,
                TargetOffset = targetOffset
            };
            CameraTargets.Add(target);
            if (duration > 0 && isActiveAndEnabled) StartCoroutine(GrowInfluence(target, duration));
            return target;
        }

        IEnumerator GrowInfluence(CameraTarget target, float duration)
        {
            float h = target.TargetInfluenceH, v = target.TargetInfluenceV;
            for (float time = 0; time < duration; time += Time.deltaTime)
            {
                target.TargetInfluenceH = h * time / duration;
                target.TargetInfluenceV = v * time / duration;
                yield return null;
            }
            target.TargetInfluenceH = h;
            target.TargetInfluenceV = v;
        }

        void LateUpdate()
        {
            if (CameraTargets.Count == 0 || CameraTargets[0].TargetTransform == null) return;
            CameraTarget target = CameraTargets[0];
            int h = Axis == MovementAxis.YZ ? 1 : 0, v = Axis == MovementAxis.XY ? 1 : 2;
            Vector3 pos = transform.position, goal = target.TargetTransform.position;
            pos[h] = Mathf.Lerp(pos[h], goal[h] + target.TargetOffset.x, target.TargetInfluenceH);
            pos[v] = Mathf.Lerp(pos[v], goal[v] + target.TargetOffset.y, target.TargetInfluenceV);
            transform.position = pos;
        }
    }
}
