/*
 * Copies Unity log messages received while this component is enabled into an on-screen text panel,
 * keeping a single instance alive across scene loads. Each message is appended to a static string
 * and shown in the text field, then a delayed Refresh resizes the scroll content and scrolls
 * toward the newest text. The panel starts hidden and is toggled by Left Shift + C or by a fourth
 * simultaneous touch.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DradaFen
{

	//
	// CLASS: Console
	//

	/// <summary>
	/// DradaFen Debug Console.
	/// </summary>
	public class Console : MonoBehaviour
	{

		//
		// Singleton
		//

		public static Console instance;

		/// <summary>
		/// The ScroolRect.
		/// </summary>
		public ScrollRect scrollRect;

		/// <summary>
		/// The debug field.
		/// </summary>
		public Text debugField;

		/// <summary>
		/// The separator added after each log message.
		/// </summary>
		public string separator = string.Empty;

		/// <summary>
		/// Static, so the text logged so far is shared across instances; Start copies it into the
		/// field.
		/// </summary>
		private static string log = string.Empty;
		private RectTransform rectTransform;

		//
		// Awake
		//

		private void Awake()
		{
			// Manage singleton
			if (instance == null)
			{
				instance = this;

				this.scrollRect.gameObject.SetActive(false);

				DontDestroyOnLoad(this.gameObject);
			}
			else
			{
				DestroyImmediate(this.gameObject);
			}
		}

		//
		// Start
		//

		private void Start()
		{
			if (this.debugField != null)
			{
				this.debugField.text = log;
			}

			// The short delay lets layout size the text before Refresh measures it.
			this.Invoke("Refresh", 0.01f);
		}

		//
		// OnEnable
		//

		private void OnEnable()
		{
			Application.logMessageReceived += this.HandleDebugLog;
		}

		//
		// OnDisable
		//

		private void OnDisable()
		{
			Application.logMessageReceived -= this.HandleDebugLog;
		}

		//
		// HandleDebugLog
		//

		private void HandleDebugLog(string logString, string stackTrace, LogType type)
		{
			// Add log
			string message = logString + "\n";

			if (instance.separator != string.Empty)
			{
				message += instance.separator + "\n";
			}

			Console.log += message;

			instance.debugField.text = Console.log;
			// Cancelling first collapses a burst of logs into one Refresh, 0.25 s after the last
			// message.
			instance.CancelInvoke("Refresh");
			instance.Invoke("Refresh", 0.25f);
		}

		//
		// Update
		//

		private void Update()
		{
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.C))
			{
				this.scrollRect.gameObject.SetActive(!this.scrollRect.gameObject.activeSelf);
			}

			// Multitouch Debug
			if (Input.touchSupported && Input.touches.Length >= 4 && Input.touches[3].phase == TouchPhase.Began)
			{
				this.scrollRect.gameObject.SetActive(!this.scrollRect.gameObject.activeSelf);
			}
		}

		//
		// Refresh
		//

		private void Refresh()
		{
			if (this.scrollRect == null)
			{
				return;
			}

			this.rectTransform = this.scrollRect.GetComponent<RectTransform>();

			var size = this.scrollRect.content.sizeDelta;
			// Content height is the text height minus twice its local y; for example, height 300
			// at y -10 gives 320.
			size.y = this.debugField.rectTransform.sizeDelta.y - this.debugField.rectTransform.localPosition.y * 2.0f;
			this.scrollRect.content.sizeDelta = size;

			var cPos = this.scrollRect.content.localPosition;
			cPos.y = size.y - this.rectTransform.sizeDelta.y;
			// The content moves only when it is taller than the visible rect, so short logs stay
			// at the top.
			if (cPos.y > 0.0f)
			{
				this.scrollRect.content.localPosition = cPos;
			}
		}

	}

}
