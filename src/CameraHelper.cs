/*
 * Makes obstacles between the camera and the player see-through. Each frame, Update casts a ray
 * along the camera-to-player line and collects the qualifying items it hits. Newly hit items
 * switch to the ghost shader, and items no longer hit revert. oldList carries the previous frame's
 * set, so only items whose state changed get a shader swap.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraHelper : MonoBehaviour
{
    public GameObject player;                  // 指定玩家
    private List<ItemInfo> oldList = new List<ItemInfo>();
    private List<ItemInfo> showList = new List<ItemInfo>();

    private Camera cam;
    private GameObject curGo;

    void Awake()
    {
        cam = this.gameObject.GetComponent<Camera>();
        oldList.Clear();
        showList.Clear();
        curGo = null;
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Acts on showList, which after an Update with hits holds the same items as oldList.
    /// </summary>
    public void ChangeShader()
    {
        foreach (ItemInfo item in showList)
        {
            item.ChangeShader("Custom/Ghost");
        }
    }

    public void ResetShader()
    {
        foreach (ItemInfo item in showList)
        {
            item.ChangeShader("Mobile/Diffuse");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // 当需要动态刷新人物的时候 （初始使用）
        if (!player)
        {
            // Until a player is assigned, it is taken from the level's current self hole on each
            // frame.
            PlayerController hole = LevelManager.Instance.CurSelfHole;
            player = hole.gameObject;
        }

        // 绘制Ray
        Vector3 dir = player.transform.position - transform.position;
        // The ray starts one dir behind the camera and runs 1.8 × |dir|, so it ends at camera +
        // 0.8·dir, short of the player. Example: a camera at (0,10,-10) and a player at the origin
        // give a start of (0,20,-20) and an end of (0,2,-2).
        float len = dir.magnitude * 1.8f;

        Debug.DrawLine(transform.position - dir, transform.position + dir * 0.8f, Color.red);
        // Mask of every layer except Player, so the player's own collider is never returned.
        int layer = 1 << LayerMask.NameToLayer("Player");
        layer = ~layer;

        RaycastHit[] hits = Physics.RaycastAll(transform.position - dir, dir.normalized, len, layer);
        if (hits.Length > 0)
        {
            showList.Clear();
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.CompareTag("Item"))
                {
                    GameObject go = hit.collider.gameObject;
                    ItemInfo info = go.GetComponent<ItemInfo>();
                    // Only items of level 4 or higher that are not falling count as obstacles.
                    if (info && info.GetItemLevel() >= 4 && !info.IsFalling)   // 障碍物
                    {
                        showList.Add(info);
                    }
                }
            }

            // Items hit last frame but not this one go back to the diffuse shader.
            foreach (ItemInfo old in oldList)
            {
                bool isStillShown = showList.Exists(x => x == old);
                if (!isStillShown)
                {
                    old.ChangeShader("Mobile/Diffuse");
                }
            }

            foreach (ItemInfo go in showList)
            {
                bool wasShown = oldList.Exists(x => x == go);
                if (!wasShown)
                {
                    go.ChangeShader("Custom/Ghost");
                }
            }

            // 交换2个数组
            oldList.Clear();
            foreach (ItemInfo go in showList)
            {
                oldList.Add(go);
            }
        }
        else
        {
            // With no hits at all, every ghosted item is restored and the remembered set is
            // emptied.
            foreach (ItemInfo old in oldList)
            {
                old.ChangeShader("Mobile/Diffuse");
            }
            oldList.Clear();
        }
    }
}
