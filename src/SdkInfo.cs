/*
 * Requests the game hands to the phone SDK as JSON: an ad to show, with the reward and the name of
 * the callback that pays it, and a purchase.
 */
[System.Serializable]
public class SdkAdInfo
{
    public int adType;
    public int jewelNum;
    public string funcName;
}

[System.Serializable]
public class SdkPayInfo
{
    public int num;
    public string payCode;
    public string goodsName;
    public string goodsDesc;
}
