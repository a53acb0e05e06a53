/*
 * Shows a floating panel with name, level and progress above this object. Start calls Init, which
 * takes an instance from UIPrefabs, parents it under FloatPanel and finds its children by fixed
 * paths. LateUpdate then follows the object on screen while the panel is active. UpdateProgress,
 * UpdateLevel and ShowInfo read fields that only Init assigns.
 */
using UnityEngine; 
using UnityEngine.UI;

public class HeadInfoUI : MonoBehaviour {

	protected RectTransform infoRect;
	public float infoRectHeight = 200;

	private Image iconPic;
	private Image lvProgress;
	private Text lvText;

	private Camera uiCamera;
	private PlayerController pc;
	private void Start() {
		Init();
	}

	protected void Init(){
		infoRect = UIPrefabs.GetInstance("HeadInfoUI").GetComponent<RectTransform>();
		infoRect.gameObject.SetActive(true);

		var floatPanel = GameObject.Find("UI/Canvas/FloatPanel").GetComponent<RectTransform>();
		// The false argument keeps local values, and the panel is then moved to the parent's
		// origin.
		infoRect.SetParent(floatPanel, false);
		infoRect.transform.localPosition = Vector3.zero;
		iconPic = infoRect.Find("Panel/icon/di").GetComponent<Image>();
		lvProgress = infoRect.Find("Panel/icon/progress").GetComponent<Image>();
		lvText = infoRect.Find("Panel/icon/lv").GetComponent<Text>();
		var nameText = infoRect.Find("Panel/name").GetComponent<Text>();
		pc = this.gameObject.GetComponent<PlayerController>();
		// Without a PlayerController, the name and level text keep the prefab's values.
		if (pc != null)	{
			nameText.text = pc.playerName;
			UpdateLevel(pc.currentLevel);
		}

		UpdateProgress(0);
	}

	public void UpdateProgress(float percent) {
		lvProgress.fillAmount = percent;
    }

    public void UpdateLevel(int lv) {
		lvText.text = lv.ToString();
    }

	public void ShowInfo(bool isShow) {
		infoRect.gameObject.SetActive(isShow);
    }

	void Update () {
	}
	void LateUpdate() {
        _updateHeadPos();
    }
	void _updateHeadPos(){
		if(infoRect.gameObject.activeSelf){
			// Subtracting half the screen turns the screen point into an offset from the center.
			// For example, on a 1080×1920 screen an object at (540, 960) maps to (0, 0), then to
			// (0, 200).
			var tempPos = Camera.main.WorldToScreenPoint(this.transform.position) - new Vector3(Screen.width/2, Screen.height/2);
			tempPos.y = tempPos.y + infoRectHeight;
			infoRect.transform.localPosition = tempPos;
		}
	}
}
