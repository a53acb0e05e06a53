/*
 * Serializable record of one avatar skin: display resources, descriptions, and unlock type and
 * amount.
 */
using UnityEngine;

[System.Serializable]
public class AvatarData
{
    public int Id;
    public string SkinRes;
    public string Name;
    public string NamePicRes;
    public string PicRes;
    public string Desc;
    public string GetDesc;
    public string UnlockType;
    public int UnlockNum;
}
