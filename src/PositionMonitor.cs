/*
 * Defines what every watched target reports: a position and a category.
 */
using UnityEngine;

public interface IPositionMonitorTarget
{
    Vector3 TargetPosition { get; }
    PositionMonitorTargetType MonitorType { get; }
}

public enum PositionMonitorTargetType
{
    Enemy,
    Door,
    Teleporter,
    Invalid,
}
