/*
 * UI marker that points toward a monitored target: Init chooses the icon and arrow sprites for a
 * target type from configs, and UpdateDirectionItem aims the item along a direction and places it
 * distance units out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnemyMonitorItem : MonoBehaviour
{
    [Serializable]
    public class MonitorConfig
    {
        public PositionMonitorTargetType type;
        public Sprite icon;
        public Sprite arrow;
    }
    public Transform directionItem;
    public float distance;
    public Image icon;
    public Image arrow;
    public MonitorConfig[] configs;

    /// <summary>
    /// Starts as Invalid so the first Init with a real type looks up sprites; repeated calls with
    /// the same type do nothing.
    /// </summary>
    private PositionMonitorTargetType currentType = PositionMonitorTargetType.Invalid;
    private int ds = 100;
    public void UpdateDirectionItem(Vector3 direction)
    {
        directionItem.up = direction;
        directionItem.localPosition = direction * distance;
    }

    public void Init(PositionMonitorTargetType type)
    {
        if (type != currentType)
        {
            currentType = type;

            for (int i = 0; i < configs.Length; i++)
            {
                MonitorConfig config = configs[i];
                if (config.type == type)
                {
                    arrow.sprite = config.arrow;
                    icon.sprite = config.icon;
                    break;
                }
            }
        }
    }
}
