/*
 * Moves the character it is attached to from keyboard axes or, when those read zero, the touch
 * joystick, turning input into a camera-relative direction on the ground plane each frame. Start
 * builds the RoleController and finds the main camera, which Update needs once input arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainController : MonoBehaviour
{
    private Camera _camera;

    private Vector3 moveH;

    private Vector3 moveV;

    public RoleController rc;
    public int speed = 5;

    void Start()
    {
        rc = new RoleController();
        rc.Init();
        rc.SetGameObject(gameObject);
        rc.AddNavAgent();

        rc.SetMoveSpeed(speed);

        SetupCamera();
    }

    public void SetupCamera()
    {
        GameObject go = GameObject.Find("Main Camera");
        if (go)
        {

            _camera = go.GetComponent<Camera>();
        }
    }

    void Update()
    {
        if (rc != null)
        {
            Vector3 dir = new Vector3(Input.GetAxis("Vertical"), 0f, Input.GetAxis("Horizontal"));
            //摇杆控制移动
            if (dir == Vector3.zero)
            {
                Vector2 axis = UIBase<TouchUI>.GetInstance().GetJoystickOffset();
                dir = new Vector3(axis.y, 0, axis.x);
            }

            if (dir != Vector3.zero)
            {
                moveH = _camera.transform.forward;
                moveV = _camera.transform.right;

                // Flattening before normalizing keeps a tilted camera from shortening or lifting
                // the move.
                moveH.y = 0;
                moveH.Normalize();

                moveV.y = 0;
                moveV.Normalize();

                //通过方向键得到移动的方向
                dir = dir.x * moveH + moveV * dir.z;

                dir.Normalize();
            }

            if (dir.magnitude > 0.01f)
            {
                transform.LookAt(transform.position + dir);

                rc.MoveBy(dir);
            }
        }
    }
}
