/*
 * Drives the on-screen joystick for in-game movement. Pointer events on the left panel arrive
 * through UIEventListener. A press places the joystick background under the finger, drags move the
 * knob within a fixed radius, and ending a drag recentres it. Gameplay reads the direction through
 * GetJoystickOffset. AllowMove only gates showing and hiding the background. The big-button
 * handlers track a press and log vertical swipes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class TouchUI : UIBase<TouchUI>
{
    RectTransform leftRT;
    RectTransform rightRT;
    Button atkBtn;
    Button petButton;
    RectTransform joystickBg;
    RectTransform joystick;

    /// <summary>
    /// Knob offset from the joystick centre, clamped to offsetValue by SetJoystickPos.
    /// </summary>
    Vector2 joystickOffset = Vector2.zero;    
    /// <summary>
    /// Background position taken at drag start; every drag offset is measured from it.
    /// </summary>
    Vector2 joystickCenter = Vector2.zero;      
    /// <summary>
    /// Largest distance the knob may move from the centre.
    /// </summary>
    float offsetValue = 75f;      

    bool isPressed = false;
    GameObject pressedObject;
    Vector2 pressDownPos = Vector2.zero;


    public TouchUI()
    {
        mName = "TouchUI";
    }

    public bool AllowMove
    {
        get;
        set;
    }

    public override void OnStart()
    {
        leftRT = mRectRoot.Find("LeftPanel").GetComponent<RectTransform>();
        rightRT = mRectRoot.Find("RightPanel").GetComponent<RectTransform>();
        joystickBg = leftRT.Find("JoystickBG").GetComponent<RectTransform>();
        joystick = joystickBg.Find("Joystick").GetComponent<RectTransform>();

        joystickBg.gameObject.SetActive(true);

        UIEventListener listener = UIEventListener.Get(leftRT.gameObject);
        listener.onDown = onLeftRTDown;
        listener.onUp = onLeftRTUp;
        listener.onBeginDrag = onLeftRTBeginDrag;
        listener.onDrag = onLeftRTDrag;
        listener.onEndDrag = onLeftRTEndDrag;
        RegisterUpdate();

        AllowMove = true;
    }

    public void onLeftRTDown(GameObject go, PointerEventData data)
    {
        if (AllowMove)
        {
            joystickBg.gameObject.SetActive(true);
            // The touch position is scaled by GameManager.cameraScale to place the background
            // under the finger.
            joystickBg.position = data.position * (GameManager.cameraScale);
        }
    }

    public void onLeftRTUp(GameObject go, PointerEventData data)
    {
        if (AllowMove)
        {
            joystickBg.gameObject.SetActive(false);
        }
    }

    public void onLeftRTBeginDrag(GameObject go, PointerEventData data)
    {
        // The centre is captured once per drag, so later drag events measure from the same point.
        joystickCenter = joystickBg.position;
        Vector2 offset = data.position *(GameManager.cameraScale) - joystickCenter;
        SetJoystickPos(offset);
    }

    public void onLeftRTDrag(GameObject go, PointerEventData data)
    {
        Vector2 offset = data.position * (GameManager.cameraScale) - joystickCenter;
        SetJoystickPos(offset);
    }

    public void onLeftRTEndDrag(GameObject go, PointerEventData data)
    {
        SetJoystickPos(Vector2.zero);
    }

    public void SetJoystickPos(Vector2 pos)
    {
        if (joystick != null)
        {
            joystickOffset = pos;
            // Offsets past the radius keep their direction but shrink to it. For example, (90,120)
            // has length 150, normalises to (0.6,0.8) and becomes (45,60).
            if (joystickOffset.magnitude > offsetValue)
            {
                joystickOffset.Normalize();
                joystickOffset = Vector2.Scale(joystickOffset, new Vector2(offsetValue, offsetValue));
            }

            joystick.anchoredPosition = new Vector2(joystickOffset.x, joystickOffset.y);
        }
    }

    public Vector2 GetJoystickOffset()
    {
        if (joystick != null && !LevelManager.Instance.isGameOver)
        {
            // Only the direction is returned, so a small and a full tilt give the same length-1
            // vector; for example, (45,60) gives (0.6,0.8). Zero is returned when the game is
            // over.
            return joystickOffset.normalized;

        }
        else
        {
            return Vector2.zero;
        }
    }

    public void onBigButtonDown(GameObject go, PointerEventData data)
    {
        isPressed = true;
        pressedObject = go;
        pressDownPos = data.position;
    }

    public void onBigButtonUp(GameObject go, PointerEventData data)
    {
        isPressed = false;
        pressedObject = null;

        // A release 5 or more pixels above the press logs an upward swipe and zeroes pressDownPos,
        // which skips the downward check below. A release 5 or more below logs a downward swipe.
        if (pressDownPos != Vector2.zero)
        {
            if ((data.position.y - pressDownPos.y) >= 5)
            {
                Debug.Log("上滑" + (data.position.y - pressDownPos.y));
                pressDownPos = Vector2.zero;
            }
        }
        if (pressDownPos != Vector2.zero)
        {
            if ((pressDownPos.y - data.position.y) >= 5)
            {
                Debug.Log("下滑" + (pressDownPos.y - data.position.y));
                pressDownPos = Vector2.zero;
            }
        }
    }

    public void onBigButtonExit(GameObject go, PointerEventData data)
    {
        isPressed = false;
        pressedObject = null;
    }

    /// <summary>
    /// true hides the right panel, leaving only the joystick side.
    /// </summary>
    public void ShowJoystickOnly(bool isOnly)
    {
        if (isOnly)
        {
            
            rightRT.gameObject.SetActive(false);
        }
        else
        {
            rightRT.gameObject.SetActive(true);
        }
    }

}
