using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DradaFen;

public class SecretCodePanel : MonoBehaviour
{
	public event Action OnSecretCodeValid;
	public event Action OnCancel;

	public GameObject component;
	public InputField codeField;
	public Button okButton;
	public Button cancelButton;
	public Text messageField;

	private string checkedCode = string.Empty;

	void Awake()
	{
		component.SetActive (false);
	}

	void Start()
	{
		okButton.onClick.AddListener (OnOkButton);
		cancelButton.onClick.AddListener (OnCancelButton);
	}

	public void Show()
	{
		codeField.text = string.Empty;
		messageField.text = string.Empty;
		component.SetActive (true);
	}

	void OnOkButton()
	{
		checkedCode = codeField.text.Trim ();
		if (checkedCode == string.Empty) {
			messageField.text = LabelManager.GetLabel ("label_fieldrequired");
			return;
		}
		if (RegisterKit.instance == null) {
			messageField.text = LabelManager.GetLabel ("error_service");
			return;
		}
		okButton.interactable = false;
		messageField.text = string.Empty;
		RegisterKit.CheckSecretCode (checkedCode, OnCheckSuccess, OnCheckError);
	}

	void OnCheckSuccess(Hashtable res)
	{
		okButton.interactable = true;
		PlayerPrefs.SetString ("secretcode", checkedCode);
		PlayerPrefs.Save ();
		component.SetActive (false);
		if (OnSecretCodeValid != null) {
			OnSecretCodeValid ();
		}
	}

	void OnCheckError(Hashtable res)
	{
		okButton.interactable = true;
		bool serviceError = res ["status"] != null && res ["status"].ToString () == "error";
		messageField.text = LabelManager.GetLabel (serviceError ? "error_service" : "error_secretcode");
	}

	void OnCancelButton()
	{
		component.SetActive (false);
		if (OnCancel != null) {
			OnCancel ();
		}
	}
}
