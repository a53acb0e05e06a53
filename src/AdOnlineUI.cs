/*
 * Ad prompt dialog: the caller sets showType, jewelNum and funcName on the shared instance before
 * it opens. OnStart then shows the matching background and the amount. The confirm button closes
 * the dialog and passes those values as JSON to Sdk.Instance.ShowAd.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdOnlineUI : UIBase<AdOnlineUI>
{
    public int jewelNum = 0;

    RectTransform panel;

    /// <summary>
    /// Selects which of bg1, bg2 or bg3 is shown; any value other than 1, 2 or 3 leaves all three
    /// in their prefab state.
    /// </summary>
    public int showType=1;
    /// <summary>
    /// Copied unchanged into the SDK payload; GameOverUI sets it to "OnGetGameOverDoubleReward".
    /// </summary>
    public string funcName = string.Empty;
    public AdOnlineUI()
    {
        mName = "AdOnlineUI";
    }

    Image bg1,bg2,bg3;
    Text moneyNum;

    public override void OnStart()
    {
        Debug.Log("AdOnlineUI OnStart");
        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        panel.Find("exitBtn").GetComponent<Button>().onClick.AddListener(CloseSelf);
        panel.Find("sureBtn").GetComponent<Button>().onClick.AddListener(Sure);
        bg1 = panel.Find("bg1").GetComponent<Image>();
        bg2 = panel.Find("bg2").GetComponent<Image>();
        bg3 = panel.Find("bg3").GetComponent<Image>();
        moneyNum = panel.Find("money").GetComponent<Text>();

        if (showType == 1)
        {
            bg1.gameObject.SetActive(true);
            bg2.gameObject.SetActive(false);
            bg3.gameObject.SetActive(false);
        }
        else if (showType == 2)
        {
            bg1.gameObject.SetActive(false);
            bg2.gameObject.SetActive(true);
            bg3.gameObject.SetActive(false);
        }
        else if (showType == 3)
        {
            bg1.gameObject.SetActive(false);
            bg2.gameObject.SetActive(false);
            bg3.gameObject.SetActive(true);
        }

        // The amount is read when OnStart runs, so the caller must set jewelNum before opening.
        moneyNum.text = jewelNum.ToString();
        
    }

    public override void OnDestory()
    {
    }

    public void CloseSelf()
    {
        AudioManager.PlayClick();
        Close();
    }

    public void Sure()
    {
        AudioManager.PlayClick();
        Close();
        // The dialog closes before the ad request is sent, and the payload carries adType 2 with
        // the caller's amount and name.
        var info = new SdkAdInfo()
        {
            adType = 2,
            jewelNum = jewelNum,
            funcName = funcName ,
        };
        var infoStr = JsonUtility.ToJson(info);
        Sdk.Instance.ShowAd(infoStr);
    }
}
