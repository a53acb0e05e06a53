/*
 * Options dialog with music and sound toggles: OnStart wires the exit button, sets both toggles
 * from PlayerData, then attaches listeners that play a click, save the new 0 or 1 value to
 * PlayerPrefs and PlayerData, and apply it as volume through AudioManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionUI : UIBase<OptionUI>
{
    RectTransform panel;
    Toggle musicToggle;
    Toggle soundToggle;

    public OptionUI()
    {
        mName = "OptionUI";
    }

    public override void OnStart()
    {
        Debug.Log("OptionUI OnStart");
        panel = mRectRoot.Find("Panel").GetComponent<RectTransform>();
        Button exitBt = panel.Find("exitBtn").GetComponent<Button>();
        exitBt.onClick.AddListener(CloseSelf);
        musicToggle = panel.Find("musicToggle").GetComponent<Toggle>();
        soundToggle = panel.Find("soundToggle").GetComponent<Toggle>();

        bool isMusicOn = Singleton<PlayerData>.GetInstance().openMusic == 1 ? true : false;
        bool isSoundOn = Singleton<PlayerData>.GetInstance().openSound == 1 ? true : false;

        // The toggles are set before the listeners are attached, so restoring the saved state
        // neither plays a click nor rewrites the settings.
        musicToggle.isOn = isMusicOn;
        soundToggle.isOn = isSoundOn;

        musicToggle.onValueChanged.AddListener((x)=> 
        {
            Debug.Log("Music Change");
            AudioManager.PlayClick();
            // The listener reads the toggle itself and stores 1 for on and 0 for off, the same
            // encoding OnStart compares against.
            int tmpIsOn = musicToggle.isOn ? 1 : 0;
            PlayerPrefs.SetInt("Music", tmpIsOn);
            Singleton<PlayerData>.GetInstance().openMusic = tmpIsOn;
            AudioManager.GetInstance().SetMusicVolume(tmpIsOn);
        });
        soundToggle.onValueChanged.AddListener((x) =>
        {
            Debug.Log("Sound Change");
            AudioManager.PlayClick();
            int tmpIsOn = soundToggle.isOn ? 1 : 0;
            PlayerPrefs.SetInt("Sound", tmpIsOn);
            Singleton<PlayerData>.GetInstance().openSound = tmpIsOn;
            AudioManager.GetInstance().SetEffectVolume(tmpIsOn);
        });
    }

    public override void OnDestory()
    {
    }

    public void CloseSelf()
    {
        AudioManager.PlayClick();
        Close();
    }
}
