/*
 * Declares the level difficulty tiers and the modes a level can start in.
 */
using UnityEngine;

public enum LevelDifficulty
{
    Easy,
    Normal,
    Hard,
}

public enum StartMode
{
    Normal,
    Perfect,
    Dream,
}
