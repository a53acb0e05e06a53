using UnityEngine;

public class AIController : MonoBehaviour
{
    public RoleController rc;
    public int speed = 5;

    // Use this for initialization
    void Start()
    {
        rc = new RoleController();
        rc.Init();
        rc.SetGameObject(gameObject);
        rc.AddNavAgent();

        rc.SetMoveSpeed(speed);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
