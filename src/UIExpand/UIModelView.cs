/*
 * Shows a model object inside a UI element, viewed by a child camera named "Camera". The model is
 * parented to this RectTransform and placed from three public settings. rotY turns it about the
 * vertical axis, dist is applied negated as local z, and scaleRate scales it evenly. These are
 * applied once in Awake and again each time SetViewObject swaps the model. Horizontal pointer
 * drags turn the model about its vertical axis.
 */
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
    public class UIModelView : MonoBehaviour 
    {
        [HideInInspector]
        public RectTransform rectTransform;
        private Camera cam;
        public GameObject viewObject;
        public Transform topLeft;
        public Transform bottomRight;

        public float rotY = 150;
        public float dist = 5;
        public float scaleRate = 1;

        #region 公用方法
        void Awake() 
        {
            rectTransform = GetComponent<RectTransform>();
            // A child named "Camera" with a Camera component must exist, or Awake throws.
            cam = rectTransform.Find("Camera").GetComponent<Camera>();
            SetViewRotate(rotY);
            SetViewDist(-dist);
            SetViewScale(scaleRate);
        }

        /// <summary>
        /// Maps the element's local position and size to a normalized camera viewport, treating the
        /// canvas as 1280x720 with its origin at the centre. For example, localPosition (-640,-360)
        /// with size (1280,720) gives the full viewport (0,0,1,1).
        /// </summary>
        private void UpdateViewRect()
        {
            if (rectTransform != null && cam.enabled)
            {
                float vx = rectTransform.localPosition.x;
                float vy = rectTransform.localPosition.y;
                float width = rectTransform.sizeDelta.x;
                float height = rectTransform.sizeDelta.y;
                float w = 640f;
                float h = 360f;

                Rect rect = new Rect((vx + w) / 1280f, (vy + h) / 720f, width / 1280f, height / 720f);
                // The viewport is assigned only when it differs from the current one.
                if (rect != cam.rect)
                {
                    cam.rect = rect;
                }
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
                // The model is kept one unit below the parent origin; only its depth changes.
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

        /// <summary>
        /// A different previous model is destroyed, while passing the current one again just
        /// reapplies its transform. Parenting with worldPositionStays false keeps the model's local
        /// values, and the three setters then overwrite them. go must not be null.
        /// </summary>
        public void SetViewObject(GameObject go)
        {
            if (viewObject != null && viewObject != go)
            {
                Destroy(viewObject);
            }
            viewObject = go;
            viewObject.transform.SetParent(rectTransform, false);
            SetViewRotate(rotY);
            SetViewDist(-dist);
            SetViewScale(scaleRate);
        }

        private Vector2 beginDragPos = Vector2.zero;
        public void onJoystickBeginDrag(GameObject go, PointerEventData data)
        {
            beginDragPos = data.position;
        }

        public void onJoystickDrag(GameObject go, PointerEventData data)
        {
            // Only horizontal movement counts: dragging 10 pixels right lowers the angle by 10
            // degrees. The start point moves on every event, so each step applies only the new
            // movement.
            Vector2 offset = data.position - beginDragPos;
            Vector3 angle = viewObject.transform.localRotation.eulerAngles;
            angle.y += -offset.x;
            SetViewRotate(angle.y);
            beginDragPos = data.position;
        }
    }
}
