/*
 * Shows a model through its own off-screen camera and render texture, displayed on a child
 * RawImage named "RawImage". Awake hides the image and calls SetModel, which creates a camera
 * GameObject once. The camera is placed far below the scene, beside the previous one in the shared
 * static rtList, and renders into a square RTSize texture that the image displays. SetViewObject
 * parents the model to that camera, places it from rotY, dist and scaleRate, and shows the image.
 * OnDestroy releases the texture, removes the camera from rtList and destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UIExpand
{
    /// <summary>
    /// 展示模型 
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class UIModelViewRT : MonoBehaviour 
	{
        [HideInInspector]
        public RectTransform rectTransform;
        private Camera cam;
        private RawImage img;

        public int RTSize = 400;
        private RenderTexture rtt;

        /// <summary>
        /// Shared by all instances; the x position of the last entry decides where the next camera
        /// goes.
        /// </summary>
        public static List<GameObject> rtList = new List<GameObject>();

        private GameObject viewObject;
        private int resId = 0;
        public float rotY = 150;
        public float dist = 5;
        public float scaleRate = 1;

        #region 公用方法
        void Awake() 
        {
            rectTransform = GetComponent<RectTransform>();
            img = rectTransform.Find("RawImage").GetComponent<RawImage>();
            img.enabled = false;
            SetModel(resId);
        }

        public void SetModel(int id)
        {
            // The camera and texture are made only on the first call, and later calls just store
            // the id and reuse them. Changing RTSize after that has no effect.
            resId = id;
            if (cam == null)
            {
                GameObject go = new GameObject("ModelViewCamera");
                // 每个视图的相机远离场景并排放在最后一个之后，只拍到自己的模型
                float x = rtList.Count == 0 ? 0 : rtList[rtList.Count - 1].transform.position.x + 100;
                go.transform.position = new Vector3(x, -1000, 0);
                cam = go.AddComponent<Camera>();
                rtList.Add(go);
            }
            if (rtt == null)
            {
                rtt = new RenderTexture(RTSize, RTSize, 24);
                cam.targetTexture = rtt;
                img.texture = rtt;
            }
        }

        private void UpdateViewRect()
        {
            if (rectTransform != null && cam.enabled)
            {
            }
        }

        #endregion //公用方法

        void Update() 
        {
        }

        public void SetViewRotate(float rot)
        {
            if (viewObject != null)
            {
                viewObject.transform.localRotation = Quaternion.AngleAxis(rot, Vector3.up);
            }
        }
        public void SetViewDist(float dist)
        {
            if (viewObject != null)
            {
                viewObject.transform.localPosition = new Vector3(0, -1, dist);
            }
        }
        public void SetViewScale(float scale)
        {
            if (viewObject != null)
            {
                viewObject.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        public void SetViewObject(GameObject go)
        {
            if (viewObject != null && viewObject != go)
            {
                Destroy(viewObject);
            }
            viewObject = go;
            img.enabled = true;
            // The model is attached to the camera itself, so it stays in front of the camera at
            // local z=dist, since a Unity camera looks along its local +z axis. Unlike
            // UIModelView, dist is not negated here.
            viewObject.transform.SetParent(cam.transform, false);
            SetViewRotate(rotY);
            SetViewDist(dist);
            SetViewScale(scaleRate);
        }

        private Vector2 beginDragPos = Vector2.zero;
        public void onJoystickBeginDrag(GameObject go, PointerEventData data)
        {
            beginDragPos = data.position;
        }

        public void onJoystickDrag(GameObject go, PointerEventData data)
        {
            // Only horizontal movement counts: 10 pixels to the right turns the model 10 degrees
            // the other way. The start point moves on every event.
            Vector2 offset = data.position - beginDragPos;
            Vector3 angle = viewObject.transform.localRotation.eulerAngles;
            angle.y += -offset.x;
            SetViewRotate(angle.y);
            beginDragPos = data.position;
        }

        /// <summary>
        /// rtt is detached from the camera before it is released. Taking the camera out of rtList
        /// means later cameras are placed from the remaining ones.
        /// </summary>
        void OnDestroy()
        {
            resId = 0;
            if (rtt != null)
            {
                cam.targetTexture = null;
                rtt.Release();
                rtt = null;
            }
            if (cam != null)
            {
                rtList.Remove(cam.gameObject);
                UnityEngine.Object.Destroy(cam.gameObject);
            }
        }
    }
}
