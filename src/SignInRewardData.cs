/*
 * Serializable row giving the currency reward for one sign-in day.
 */
using UnityEngine;

[System.Serializable]
public class SignInRewardData
{
    public int Day;
    public int CurrencyReward;
}
