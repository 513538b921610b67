/*
 * Signs a user in to Facebook by opening a login page in the external browser and then polling a
 * redirect service for the resulting access token, matched by a random state GUID. It then uses
 * that token for Graph API requests and for posting a link to the user's feed. Callers use the
 * static methods, which route their work through the single scene instance and its coroutines. The
 * token is kept in PlayerPrefs, while the login flag lives only in a static field. API therefore
 * needs a successful Login in the current session, but PostLinkOnUserTimeline only needs a stored
 * token.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace DradaFen
{

	//
	// CLASS: FBConnect
	//

	/// <summary>
	/// Facebook login through a web redirect service and Graph API requests.
	/// </summary>
	public class FBConnect : MonoBehaviour
	{

		//
		// Singleton
		//

		public static FBConnect instance;

		/// <summary>
		/// The current user is logged
		/// </summary>
		public static bool isLogged;

		/// <summary>
		/// Enable console debug
		/// </summary>
		public bool debug;

		public string graphVersion = "2.10";
		/// <summary>
		/// Page opened in the browser with the "lg" language code and "state" GUID as query
		/// parameters.
		/// </summary>
		public string loginURL = string.Empty;
		/// <summary>
		/// Service polled with the same "state" value until it answers with JSON holding
		/// "access_token".
		/// </summary>
		public string redirectURL = string.Empty;
		public string graphURL = "https://graph.facebook.com/";

		/// <summary>
		/// The check interval with the webservice.
		/// </summary>
		public int checkInterval = 3;

		/// <summary>
		/// The max check with the webservice.
		/// </summary>
		public int maxTokenAttempts = 30;

		/// <summary>
		/// Set by Login and called when polling ends; a Login call ignored while polling keeps the
		/// earlier pair.
		/// </summary>
		private FBConnectCallback loginSuccessCallback;
		private FBConnectCallback loginErrorCallback;
		private bool retrievingToken;
		/// <summary>
		/// Counts started polls; it is compared with maxTokenAttempts before each new poll.
		/// </summary>
		private int tokenAttempt;

		//
		// accessToken
		//

		/// <summary>
		/// The Graph API access token.
		/// </summary>
		public static string accessToken
		{
			// Saved at once, so the token outlives the session even though isLogged starts false
			// on the next launch.
			set { PlayerPrefs.SetString("fbaccesstoken", value); PlayerPrefs.Save(); }
			get { return PlayerPrefs.GetString("fbaccesstoken"); }
		}

		//
		// Awake
		//

		private void Awake()
		{
			// Manage singleton
			if (instance == null)
			{
				// The first instance wins; static methods depend on it and log an error while it
				// is null.
				instance = this;

				// Don't clear this object on level change
				if (this.transform.parent == null)
				{
					// Only root objects can be kept across scene loads, so a child instance
					// survives only as long as its parent does.
					DontDestroyOnLoad(this.gameObject);
				}
			}
			else
			{
				// Later copies remove themselves so the static methods never drive two pollers.
				DestroyImmediate(this.gameObject);
			}
		}

		//
		// Start
		//

		private void Start()
		{
		}

		//
		// LogOut
		//

		/// <summary>
		/// Log Out and clears the stored access tokens.
		/// </summary>
		public static void LogOut()
		{
			FBConnect.isLogged = false;

			// Resetting the state GUID means a later poll cannot match the previous browser login.
			FBConnect.stateToken = string.Empty;
			FBConnect.accessToken = string.Empty;
		}

		//
		// Login
		//

		/// <summary>
		/// Login and retrieve access token.
		/// </summary>
		public static void Login (FBConnectCallback successCallback, FBConnectCallback errorCallback = null)
		{
			if (instance == null)
			{
				Debug.LogError("FBConnect: No instance found.");
				return;
			}

			// An earlier success in this session is reported straight away, without opening the
			// browser.
			if (FBConnect.isLogged)
			{
				Debug.Log("FBConnect: User already logged in.");

				Hashtable result = new Hashtable();
				result["success"] = true;
				result["details"] = "User already logged in.";

				successCallback(result);

				return;
			}

			// A second Login during polling returns without storing its callbacks or calling
			// either of them.
			if (instance.retrievingToken)
			{
				Debug.Log("FBConnect: Login Attempt already running.");
				return;
			}

			// A new GUID for each attempt ties this browser login to the polls that follow it.
			FBConnect.stateToken = Guid.NewGuid().ToString();

			if (instance.debug)
			{
				Debug.Log("FBConnect: Login Call.");
			}

			instance.loginSuccessCallback = successCallback;
			instance.loginErrorCallback = errorCallback;

			Application.OpenURL(instance.loginURL + "?lg=" + LabelManager.currentLanguage.ToLower() + "&state=" + FBConnect.stateToken);

			// Wait for token
			instance.tokenAttempt = 0;
			instance.retrievingToken = true;
			// The first poll comes one second after the browser opens; the callbacks set above
			// must be in place before it.
			instance.Invoke("StartRetrieveToken", 1.0f);
		}

		//
		// StartRetrieveToken
		//

		private void StartRetrieveToken()
		{
			if (FBConnect.isLogged)
			{
				return;
			}

			// With the defaults, attempts 0 to 29 each send one poll, and the 31st entry reports
			// the error. That gives 30 polls over roughly 1 + 30 × 3 = 91 seconds plus request
			// time.
			if (this.tokenAttempt < this.maxTokenAttempts)
			{
				this.retrievingToken = true;
				this.StartCoroutine(this.RetrieveAccessToken());
			}
			else
			{
				if (this.debug)
				{
					Debug.Log("FBConnect: RetreiveAccessToken ERROR, max attempts reached.");
				}

				this.retrievingToken = false;

				Hashtable result = new Hashtable();
				result["success"] = false;
				result["details"] = "Retreive AccessToken failed, max attempts reached.";

				if (this.loginErrorCallback != null)
				{
					this.loginErrorCallback(result);
				}
			}

			this.tokenAttempt++;
		}

		//
		// RetrieveAccessToken
		//

		private IEnumerator RetrieveAccessToken()
		{
			WWW req = new WWW(this.redirectURL + "?state=" + FBConnect.stateToken);

			if (instance.debug)
			{
				Debug.Log("FBConnect: RetreiveAccessToken CALL, " + req.url);
			}

			yield return req;

			// A transport error ends polling at once with the error callback. A reply without a
			// token waits checkInterval and polls again.
			if (string.IsNullOrEmpty(req.error))
			{
				Hashtable loginResult = (Hashtable)JSON.Decode(req.text);

				if (loginResult != null)
				{
					if (loginResult.ContainsKey("access_token") && !string.IsNullOrEmpty(loginResult["access_token"].ToString()))
					{
						if (instance.debug)
						{
							Debug.Log("FBConnect: RetreiveAccessToken SUCCESS.");
						}

						this.StopCoroutine("RetrieveAccessToken");

						// Stored before the success callback, so the callback can call API right
						// away.
						FBConnect.accessToken = loginResult["access_token"].ToString();

						FBConnect.isLogged = true;
						this.retrievingToken = false;

						Hashtable result = new Hashtable();
						result["success"] = true;
						result["details"] = "AccessToken retrieved.";

						this.loginSuccessCallback(result);
					}
					else
					{
						if (this.debug)
						{
							Debug.Log("FBConnect: RetreiveAccessToken ERROR, " + req.text);
						}

						FBConnect.isLogged = false;
						// A JSON reply without a usable token also wipes any stored token. The
						// undecodable branch below leaves it as it is.
						FBConnect.accessToken = string.Empty;

						// Re-entering StartRetrieveToken starts a new coroutine and counts one
						// more attempt, instead of looping here.
						yield return new WaitForSeconds(this.checkInterval);
						this.StartRetrieveToken();
					}
				}
				else
				{
					if (this.debug)
					{
						Debug.Log("FBConnect: RetreiveAccessToken ERROR, " + req.text);
					}

					FBConnect.isLogged = false;

					yield return new WaitForSeconds(this.checkInterval);
					this.StartRetrieveToken();
				}
			}
			else
			{
				if (this.debug)
				{
					Debug.Log("FBConnect: RetreiveAccessToken ERROR, " + req.error + ", " + req.text);
				}

				FBConnect.isLogged = false;

				this.retrievingToken = false;

				Hashtable result = new Hashtable();
				result["success"] = false;
				result["details"] = "Cannot retrieve AccessToken, " + req.error + ", " + req.text;

				if (this.loginErrorCallback != null)
				{
					this.loginErrorCallback(result);
				}
			}
		}

		//
		// API
		//

		/// <summary>
		/// Graph API request.
		/// </summary>
		public static void API (string request, FBConnectCallback resultCallback, FBConnectCallback errorCallback = null)
		{
			if (instance == null)
			{
				Debug.LogError("FBConnect: No instance found.");
				return;
			}

			// Both the session flag and a stored token are required. A token saved in a previous
			// session is not enough until Login runs again.
			if (FBConnect.isLogged == false)
			{
				Debug.Log("FBConnect: API, User not logged in.");
				return;
			}

			if (FBConnect.accessToken == string.Empty)
			{
				Debug.Log("FBConnect: API, No valied accessToken. You must login first.");
				return;
			}

			instance.StartCoroutine(instance.RequestGraphAPI(request, resultCallback, errorCallback));
		}

		//
		// RequestGraphAPI
		//

		private IEnumerator RequestGraphAPI (string request, FBConnectCallback resultCallback, FBConnectCallback errorCallback = null)
		{
			string url = graphURL + request + "&access_token=" + FBConnect.accessToken + "&format=json";

			if (instance.debug)
			{
				Debug.Log("FBConnect: API CALL, " + request);
			}

			WWW req = new WWW(url);

			yield return req;

			if (debug)
			{
				Debug.Log("FBConnect: API SUCCESS, " + req.text);
			}

			Hashtable opResult = new Hashtable();

			if (string.IsNullOrEmpty(req.error))
			{
				opResult["success"] = true;
				opResult["details"] = "Operation done with success.";
				// On success "data" is the decoded object; on error it is an empty string, so
				// callers must check "success" before casting it.
				opResult["data"] = (Hashtable)JSON.Decode(req.text);

				resultCallback(opResult);
			}
			else
			{
				if (debug)
				{
					Debug.LogError("FBConnect: API ERROR, " + req.error + ", " + req.text);
				}

				opResult["success"] = false;
				opResult["details"] = req.error + ", " + req.text;
				opResult["data"] = string.Empty;

				if (errorCallback != null)
				{
					errorCallback(opResult);
				}
			}
		}

		//
		// PostLinkOnUserTimeline
		//

		/// <summary>
		/// Posts a link and a message on the User Timeline.
		/// </summary>
		public static void PostLinkOnUserTimeline(string message, string link, FBConnectCallback successCallback, FBConnectCallback errorCallback)
		{
			// Only the stored token is checked, so a token from an earlier session can post
			// without Login in this one.
			if (FBConnect.accessToken == string.Empty)
			{
				Debug.Log("FBConnect: No accessToken found. FBConnect: You need to login first first.");

				Hashtable bad = new Hashtable();
				bad["success"] = false;
				bad["details"] = "No accessToken found. FBConnect: You need to login first first.";

				errorCallback(bad);

				return;
			}

			instance.StartCoroutine(instance.postLinkOnUserTimelineRoutine(message, link, successCallback, errorCallback));
		}

		/// <summary>
		/// Posts the message and the link on the user feed.
		/// </summary>
		private IEnumerator postLinkOnUserTimelineRoutine(string message, string link, FBConnectCallback successCallback, FBConnectCallback errorCallback)
		{
			string url = graphURL + "me/feed?access_token=" + FBConnect.accessToken + "&format=json";

			if (instance.debug)
			{
				Debug.Log("FBConnect: Posting message on user Timeline.");
			}

			WWWForm form = new WWWForm();
			form.AddField("message", message);
			form.AddField("link", link);

			// Passing a form makes this a POST to the feed endpoint, with the message and link as
			// form fields.
			WWW req = new WWW(url, form);

			yield return req;

			if (string.IsNullOrEmpty(req.error))
			{
				if (instance.debug)
				{
					Debug.Log("FBConnect: Post Message SUCCESS, " + req.text);
				}

				Hashtable result = new Hashtable();
				result["success"] = true;
				result["details"] = "FBConnect: Post Message SUCCESS, " + req.text;

				successCallback(result);
			}
			else
			{
				if (instance.debug)
				{
					Debug.Log("FBConnect: Post Message ERROR, " + req.error + ", " + req.text);
				}

				Hashtable result = new Hashtable();
				result["success"] = false;
				result["details"] = "FBConnect: Post Message ERROR, " + req.error + ", " + req.text;

				errorCallback(result);
			}
		}

		//
		// END OF CLASS
		//

		public static string stateToken = string.Empty;

	}

}
