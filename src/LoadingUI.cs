/*
 * Shows a loading screen: OnStart finds the progress bar, the percent label and the description
 * label under the root. It then fills the description from the current game mode. UpdateProgress
 * is passed to the scene loader as its progress callback, so the bar follows the async load.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : UIBase<LoadingUI>
{
    private RectTransform panel;
    private Image percentPic;
    private Text percentText;
    private Text descText;

    public LoadingUI()
    {
        mName = "LoadingUI";
    }

    public override void OnStart()
    {
        Debug.Log("LoadingUI OnStart");
        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        percentPic = panel.Find("progress").GetComponent<Image>();
        percentText = panel.Find("progress/Text").GetComponent<Text>();
        descText = panel.Find("progressBg/Text").GetComponent<Text>();

        // The mode is read from PlayerData, which LoginUI.SelectGameMode sets before this screen
        // opens.
        SetDescText(Singleton<PlayerData>.GetInstance().gameMode);
    }

    public override void OnDestory()
    {
    }

    public void UpdateProgress(float percent)
    {
        Debug.Log("Percent:" + percent);
        // Updates are skipped while the root transform is unset, so progress reported before the
        // UI is built has no effect.
        if (mRectRoot)
        {
            // The fill runs from 0 to 1, so percent is expected in that range, as the loader
            // reports it.
            percentPic.fillAmount = percent;
            // P1 multiplies by 100 and keeps one decimal, so 0.456 shows as 45.6 with a percent
            // sign, laid out by the current culture.
            percentText.text = string.Format("{0:P1}", percent);
        }        
    }

    public void SetDescText(GameMode mode)
    {
        string str = string.Empty;
        switch(mode)
        {
            case GameMode.NormalMode:
                str = "竞技比拼超级大乱斗，勇夺第一！";
                break;
            case GameMode.LiveMode:
                str = "绝地求生，活到最后就是赢家";
                break;
            case GameMode.SingleMode:
                str = "化身黑洞，吞噬一切，4分钟内打破记录";
                break;
            // Any other mode leaves the label blank.
            default:
                str = string.Empty;
                break;
        }

        descText.text = str;

    }
}
