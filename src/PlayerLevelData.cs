/*
 * Serializable row pairing a player level with its experience and figure name.
 */
using UnityEngine;



[System.Serializable]
public class PlayerLevelData
{
    public int Level;
    public int Experience;//升级到下一等级需要的经验值
    public string FigureName;//形象名字
}
