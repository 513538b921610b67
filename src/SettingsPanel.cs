using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
	public event Action OnSignIn;
	public event Action OnHowTo;

	public GameObject component;
	public Button signInButton;
	public Button howToButton;
	public Button closeButton;

	void Awake()
	{
		component.SetActive (false);
	}

	void Start()
	{
		signInButton.onClick.AddListener (OnSignInButton);
		howToButton.onClick.AddListener (OnHowToButton);
		closeButton.onClick.AddListener (Hide);
	}

	public void Show()
	{
		component.SetActive (true);
	}

	void Hide()
	{
		component.SetActive (false);
	}

	void OnSignInButton()
	{
		Hide ();
		if (OnSignIn != null) {
			OnSignIn ();
		}
	}

	void OnHowToButton()
	{
		Hide ();
		if (OnHowTo != null) {
			OnHowTo ();
		}
	}
}
