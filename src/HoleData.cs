/*
 * Serializable per-level record of hole growth: experience, reward, scale and speed.
 */
using UnityEngine;

[System.Serializable]

public class HoleData
{
    public int Level;
    public int ExpData;
    public int RewardExp;
    public float HoleScale;
    public float MoveSpeed;
}
