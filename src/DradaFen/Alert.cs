using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using DG.Tweening;

namespace DradaFen
{
	//
	// CLASS: Alert
	//

	/// <summary>
	/// Show an alert to the user.
	/// </summary>
	public class Alert : MonoBehaviour
	{

		//
		// Singleton
		//

		public static Alert instance;

		/// <summary>
		/// The component reference.
		/// </summary>
		public GameObject component;

		/// <summary>
		/// The panel reference.
		/// </summary>
		public RectTransform panel;

		/// <summary>
		/// The panel container of buttons.
		/// </summary>
		public GameObject buttons;

		/// <summary>
		/// The message text.
		/// </summary>
		public Text label;

		/// <summary>
		/// The ok button.
		/// </summary>
		public Button okButton;

		/// <summary>
		/// The cancel button.
		/// </summary>
		public Button cancelButton;

		/// <summary>
		/// The terms link.
		/// </summary>
		public Button termsLink;

		/// <summary>
		/// The terms link text.
		/// </summary>
		public Text readTerms;

		/// <summary>
		/// The term accept toggle.
		/// </summary>
		public Button termsAcceptToggle;

		/// <summary>
		/// The terms accept txt.
		/// </summary>
		public Text termsAcceptMsg;

		/// <summary>
		/// The terms yes label.
		/// </summary>
		public Text termsYesLabel;

		/// <summary>
		/// The terms no label.
		/// </summary>
		public Text termsNoLabel;

		private Image black;
		private AlertEvent callback;

		//
		// Awake
		//

		private void Awake()
		{
			// Manage singleton
			if (instance == null)
			{
				instance = this;

				// Get components
				this.black = this.component.GetComponent<Image>();
				// Fades the overlay to fully transparent at once, so the first show fades it from
				// 0 up to 0.75.
				this.black.DOFade(0.0f, 0.0f);

				// Starts hidden; every Show variant reactivates it, and OnHideComplete deactivates
				// it again.
				this.component.SetActive(false);

				// Don't clear this object on level change
				if (this.transform.parent == null)
				{
					// Only a root object can be kept across scene loads, so a nested alert is
					// destroyed along with its scene.
					DontDestroyOnLoad(this.gameObject);
				}
			}
			else
			{
				// Only the first instance is kept; later copies destroy themselves, children
				// included.
				DestroyImmediate(this.gameObject);
			}
		}

		//
		// Start
		//

		private void Start()
		{
			this.okButton.onClick.AddListener(this.OnOKButtonDown);
			this.cancelButton.onClick.AddListener(this.OnCancelButton);

			this.termsLink.onClick.AddListener(this.OnTermsLinkButton);
			this.termsAcceptToggle.onClick.AddListener(this.OnTermsTogglePressed);
		}

		//
		// Update
		//

		private void Update()
		{
		}

		//
		// OnOKButtonDown
		//

		private void OnOKButtonDown()
		{
			// Hide runs before the callback so that a callback which opens a new alert is not
			// undone: that Show kills the hide tween and clears the hidden flag.
			Hide();

			if (this.callback != null)
			{
				// The callback receives the button's visible text, so with custom labels the
				// caller must compare against the label it passed in.
				this.callback(this.okButton.GetComponentInChildren<Text>().text);
			}
		}

		//
		// OnCancelButton
		//

		private void OnCancelButton()
		{
			Hide();

			if (this.callback != null)
			{
				this.callback(this.cancelButton.GetComponentInChildren<Text>().text);
			}
		}

		//
		// OnTermsLinkButton
		//

		private void OnTermsLinkButton()
		{
			string termsURL = LabelManager.GetLabel("link_terms");
			Application.OpenURL(termsURL);
		}

		//
		// OnTermsTogglePressed
		//

		private void OnTermsTogglePressed()
		{
			CustomToggle toggle = Alert.instance.termsAcceptToggle.GetComponent<CustomToggle>();

			// Index 0 disables OK, so the terms dialog cannot be confirmed until the other option
			// is chosen.
			if (toggle.selectedIndex == 0)
			{
				this.okButton.interactable = false;
				this.termsNoLabel.SetAlpha(1.0f);
				this.termsYesLabel.SetAlpha(0.5f);
			}
			else
			{
				this.okButton.interactable = true;
				this.termsYesLabel.SetAlpha(1.0f);
				this.termsNoLabel.SetAlpha(0.5f);
			}
		}

		//
		// Show
		//

		/// <summary>
		/// Shows the alert to the user.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="callback">Callback when the user clicks a button.</param>
		/// <param name="okLabel">Ok button label.</param>
		public static void Show(string msg, AlertEvent callback = null, string okLabel = "OK")
		{
			// With no instance the call only logs an error, and the callback is never invoked.
			if (instance == null)
			{
				Debug.LogError("Alert: No instance found.");
				return;
			}

			// Set message
			instance.label.text = msg.Replace ("<br>", "\n");
			instance.label.gameObject.SetActive(true);

			// Set buttons label
			instance.okButton.GetComponentInChildren<Text>().text = okLabel;
			instance.okButton.gameObject.SetActive(true);
			// Restores OK in case a previous terms dialog left it disabled.
			instance.okButton.interactable = true;
			instance.cancelButton.gameObject.SetActive(false);
			instance.buttons.gameObject.SetActive(true);

			// The terms widgets are optional for plain alerts, but ShowTerms uses them without
			// checks.
			if (instance.termsLink != null)
			{
				instance.termsLink.gameObject.SetActive(false);
			}

			if (instance.termsAcceptMsg != null)
			{
				instance.termsAcceptMsg.gameObject.SetActive(false);
			}

			if (instance.termsAcceptToggle != null)
			{
				instance.termsAcceptToggle.gameObject.SetActive(false);
			}

			// Replaces any pending callback; a previous alert's callback that is still waiting is
			// dropped and never called.
			Alert.instance.callback = callback;

			// Anim
			instance.panel.DOKill();
			// The panel enters from x = -1000 and slides to 0 in 0.5 s; Hide moves it on to +1000,
			// so it always leaves to the right.
			instance.panel.SetPosition(-1000.0f, 0.0f);
			instance.panel.DOLocalMoveX(0.0f, 0.5f).SetEase(Ease.InOutQuart);
			instance.black.DOFade(0.75f, 0.5f);

			instance.component.SetActive(true);

			Alert.hidden = false;
		}

		//
		// ShowTerms
		//

		/// <summary>
		/// Shows the terms dialog.
		/// </summary>
		/// <param name="link">A link to description of the terms that has to be accepted.</param>
		/// <param name="msg">Text to show the user to accept the terms.</param>
		/// <param name="callback">Callback when the user clicks a button.</param>
		/// <param name="okLabel">Ok button label.</param>
		public static void ShowTerms(string link, string msg, AlertEvent callback = null, string okLabel = "OK")
		{
			if (instance == null)
			{
				Debug.LogError("Alert: No instance found.");
				return;
			}

			// Texts
			instance.readTerms.text = link.Replace ("<br>", "\n");
			instance.termsLink.gameObject.SetActive(true);

			instance.termsAcceptMsg.text = msg.Replace ("<br>", "\n");
			instance.termsAcceptMsg.gameObject.SetActive(true);

			instance.termsAcceptToggle.gameObject.SetActive(true);
			instance.termsYesLabel.text = LabelManager.GetLabel("label_yes");
			instance.termsNoLabel.text = LabelManager.GetLabel("label_no");

			instance.termsNoLabel.SetAlpha(0.5f);

			// The terms text takes the place of the plain message label.
			instance.label.gameObject.SetActive(false);

			// Set buttons label
			instance.okButton.GetComponentInChildren<Text>().text = okLabel;
			instance.okButton.gameObject.SetActive(true);
			instance.cancelButton.gameObject.SetActive(false);
			instance.buttons.gameObject.SetActive(true);

			Alert.instance.callback = callback;

			// Anim
			instance.panel.DOKill();
			instance.panel.SetPosition(-1000.0f, 0.0f);
			instance.panel.DOLocalMoveX(0.0f, 0.5f).SetEase(Ease.InOutQuart);
			instance.black.DOFade(0.75f, 0.5f);

			instance.component.SetActive(true);

			Alert.hidden = false;
		}

		//
		// Perform
		//

		/// <summary>
		/// Perform the alert to the user.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="callback">Result Callback.</param>
		/// <param name="okLabel">Ok button label.</param>
		/// <param name="cancelLabel">Cancel button label.</param>
		public static void Perform(string msg, AlertEvent callback, string okLabel = "OK", string cancelLabel = "Cancel")
		{
			if (instance == null)
			{
				Debug.LogError("Alert: No instance found.");
				return;
			}

			// Set message
			instance.label.text = msg.Replace ("<br>", "\n");
			instance.label.gameObject.SetActive(true);

			// Set buttons label
			instance.okButton.GetComponentInChildren<Text>().text = okLabel;
			instance.cancelButton.GetComponentInChildren<Text>().text = cancelLabel;
			instance.okButton.gameObject.SetActive(true);
			instance.okButton.interactable = true;
			instance.cancelButton.gameObject.SetActive(true);
			instance.buttons.gameObject.SetActive(true);

			if (instance.termsLink != null)
			{
				instance.termsLink.gameObject.SetActive(false);
			}

			if (instance.termsAcceptMsg != null)
			{
				instance.termsAcceptMsg.gameObject.SetActive(false);
			}

			if (instance.termsAcceptToggle != null)
			{
				instance.termsAcceptToggle.gameObject.SetActive(false);
			}

			Alert.instance.callback = callback;

			// Anim
			instance.panel.DOKill();
			instance.panel.SetPosition(-1000.0f, 0.0f);
			instance.panel.DOLocalMoveX(0.0f, 0.5f).SetEase(Ease.InOutQuart);
			instance.black.DOFade(0.75f, 0.5f);

			instance.component.SetActive(true);

			Alert.hidden = false;
		}

		//
		// Signal
		//

		/// <summary>
		/// Shows a msg only without any button.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void Signal(string msg)
		{
			if (instance == null)
			{
				Debug.LogError("Alert: No instance found.");
				return;
			}

			// Set message
			instance.label.text = msg.Replace ("<br>", "\n");
			instance.label.gameObject.SetActive(true);

			// Hide buttons
			instance.okButton.gameObject.SetActive(false);
			instance.cancelButton.gameObject.SetActive(false);
			// Without buttons this alert closes only through an explicit Hide call.
			instance.buttons.gameObject.SetActive(false);

			if (instance.termsLink != null)
			{
				instance.termsLink.gameObject.SetActive(false);
			}

			if (instance.termsAcceptMsg != null)
			{
				instance.termsAcceptMsg.gameObject.SetActive(false);
			}

			if (instance.termsAcceptToggle != null)
			{
				instance.termsAcceptToggle.gameObject.SetActive(false);
			}

			// Anim
			instance.panel.DOKill();
			instance.panel.SetPosition(-1000.0f, 0.0f);
			instance.panel.DOLocalMoveX(0.0f, 0.5f).SetEase(Ease.InOutQuart);
			instance.black.DOFade(0.75f, 0.5f);

			instance.component.SetActive(true);

			Alert.hidden = false;
		}

		//
		// Hide
		//

		/// <summary>
		/// Hide the alert.
		/// </summary>
		public static void Hide()
		{
			if (instance == null)
			{
				Debug.LogError("Alert: No instance found.");
				return;
			}

			// Repeated Hide calls are no-ops until the next Show clears the flag.
			if (Alert.hidden == true)
			{
				return;
			}

			Alert.hidden = true;

			// Anim
			instance.panel.DOKill();
			// The component is deactivated only after the slide-out finishes.
			instance.panel.DOLocalMoveX(1000.0f, 0.5f).SetEase(Ease.InOutQuart).OnComplete(instance.OnHideComplete);
			instance.black.DOFade(0.0f, 0.5f);
		}

		private void OnHideComplete()
		{
			this.component.SetActive(false);
		}

		/// <summary>
		/// Shared across instances; it starts true, so Hide before any Show does nothing.
		/// </summary>
		public static bool hidden = true;
	}
}
