/*
 * Serializable row mapping a finishing rank to experience and currency rewards.
 */
using UnityEngine;

[System.Serializable]
public class GameRewardData
{
    public int Rank;
    public int ExperienceReward;
    public int CurrencyReward;
}
