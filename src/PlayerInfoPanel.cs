using UnityEngine;
using UnityEngine.UI;
using DradaFen;

public class PlayerInfoPanel : MonoBehaviour
{
	public Text usernameField;
	public Text infoField;

	private int level;

	public void Show(int level)
	{
		this.level = level;
		if (!RegisterKit.HasRegisteredUser ()) {
			gameObject.SetActive (false);
			return;
		}
		gameObject.SetActive (true);
		ShowUserInfo ();
	}

	public void ShowRanking(string position, string time)
	{
		usernameField.text = PlayerPrefs.GetString ("username");
		infoField.text = LabelManager.GetLabel ("label_rank") + " " + position + "  " + time;
	}

	public void ShowUserInfo()
	{
		float best = PlayerPrefs.GetInt ("scoreL" + level) / 1000f;
		usernameField.text = PlayerPrefs.GetString ("username");
		infoField.text = LabelManager.GetLabel ("label_besttime") + " : " + TimeUtils.ConvertTime (best);
	}
}
