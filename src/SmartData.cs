/*
 * Serializable root containers for the JSON configuration that DataManager reads. JsonUtility maps
 * JSON keys to these public fields by name, so each field name must match its key in the data
 * file.
 */
using System.Collections.Generic;

[System.Serializable]
public class AvatarDataContainer
{
    public List<AvatarData> AvatarList = new List<AvatarData>();
}

[System.Serializable]
public class HoleDataContainer
{
    public List<HoleData> HoleItems = new List<HoleData>();
}

[System.Serializable]
public class PlayerLevelDataContainer
{
    public List<PlayerLevelData> PlayerLevelItems = new List<PlayerLevelData>();
}

[System.Serializable]
public class GameRewardDataContainer
{
    public List<GameRewardData> GameRewardItems = new List<GameRewardData>();
}

[System.Serializable]
public class SignInDataContainer
{
    public List<SignInRewardData> SignInRewardItems = new List<SignInRewardData>();
}

[System.Serializable]
public class NameDataContainer
{
    /// <summary>
    /// Name list loaded from NameData.
    /// </summary>
    public List<string> config_name = new List<string>();
}
