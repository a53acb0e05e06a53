/*
 * Holder for one leaderboard entry: name, score, rank and identifier.
 */
using UnityEngine;

public class PlayerInfoModel
{
    public string PlayerName;
    public int Score;
    public int RankNumber;
    public string PlayerIdentifier;
}
