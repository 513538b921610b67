/*
 * Keeps one persistent component that points child Remoting and FBConnect components at server
 * URLs and offers static methods for account, leaderboard and game-session requests. Each request
 * method checks that an instance exists and builds a Hashtable of arguments, usually the stored
 * "hash" from PlayerPrefs. It then hands Remoting.Call a transport-error handler and a reply
 * handler that routes on the reply's "success" field to the caller's callbacks. PlayerPrefs is the
 * shared state: "hash", "gamemode", "suspended", "unlocked" and per-level scores are read and
 * written here, and several handlers persist "suspended" when the server reports it.
 * RefreshUserData copies server data into PlayerPrefs through StoreUserData, using the keys listed
 * on the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace DradaFen
{
	/// <summary>
	/// Describes one server field to copy into PlayerPrefs: value is the key looked up in the
	/// server's data table and also the PlayerPrefs key, and type picks the PlayerPrefs setter
	/// StoreUserData uses.
	/// </summary>
	[System.Serializable]
	public class RegisterKitDataNode {
		/// <summary>
		/// Int and Float values are parsed from the server value's string form, while String is
		/// stored unchanged.
		/// </summary>
		public enum Type {
			String,
			Int,
			Float,
		}
		public Type type;
		public string value = string.Empty;
	}
	public class RegisterKit : MonoBehaviour {
		/// <summary>
		/// Set by the first Awake; every static request method logs an error and returns without
		/// calling back while this is null.
		/// </summary>
		public static RegisterKit instance;
		/// <summary>
		/// The paths appended in Awake each start with a slash, so a rootURL ending in a slash
		/// yields a doubled slash in every endpoint.
		/// </summary>
		public string rootURL = string.Empty;
		/// <summary>
		/// Raised by RefreshUserData for the server statuses success, notfound and nohash, and only
		/// invoked when something is subscribed.
		/// </summary>
		public static RegisterKitCallback OnUserDataReady;
        /// <summary>
        /// Raised by RefreshUserData on a transport failure, a reply whose success is not "true",
        /// or the suspended status.
        /// </summary>
        public static RegisterKitCallback OnUserDataError;
        public static RegisterKitCallback OnUserLogOut;
		/// <summary>
		/// Set in the inspector; StoreUserData reads its Length, so it must be assigned, and an
		/// empty array stores only the hash.
		/// </summary>
		public RegisterKitDataNode[] playerPrefs;
		private FBConnect fbConnect;
		private Remoting remoting;

		/// <summary>
		/// The first instance keeps itself and configures its children; any later copy is
		/// destroyed, so a scene that is reloaded with its own RegisterKit keeps the original
		/// instance and its URLs.
		/// </summary>
		void Awake() {
			if(instance == null) {
				instance = this;
				// Both child components are optional; a missing one is skipped and its URLs stay
				// unset.
				remoting = GetComponentInChildren<Remoting>();
				if(remoting) {
					remoting.rootURL = rootURL + "/php/Remoting.php";
				}
				fbConnect = GetComponentInChildren<FBConnect>();
				if(fbConnect) {
					fbConnect.graphVersion = "2.10";
					fbConnect.loginURL = rootURL + "/php/services/facebook/login.php";
					fbConnect.redirectURL = rootURL + "/php/services/facebook/token.php";
					fbConnect.checkInterval = 3;
				}
				// Keeps the configured instance alive through LogOut's LoadScene(0) and other
				// scene changes.
				DontDestroyOnLoad(gameObject);
			} else {
				// DestroyImmediate removes the duplicate within this frame instead of at the end
				// of it.
				DestroyImmediate(gameObject);
			}
		}

		void Start() {
			Debug.Log("RegisterKit: Started.");
		}

		// Checks for a registered user.
		public static bool HasRegisteredUser() {
			// A user counts as registered only with a non-empty stored hash and a gamemode other
			// than "free"; a missing key reads as empty, so a fresh install returns false.
			bool has = true;
			if(PlayerPrefs.GetString("hash") == string.Empty) {
				has = false;
			}
			if(PlayerPrefs.GetString("gamemode") == "free") {
				has = false;
			}
			return has;
		}

		// Checks whether the account has been suspended serverside.
		public static bool IsUserSuspended() {
			// A missing key reads as 0, so only an explicit 1 written by a handler or by server
			// data counts as suspended.
			return (PlayerPrefs.GetInt("suspended") == 1);
		}

		// Checks whether the user has unlocked the full game.
		public static bool IsUserUnlocked() {
			return (PlayerPrefs.GetInt("unlocked") == 1);
		}

		// Tries to activate a secret code.
		// Returns a Hashtable via the given callbacks.
		public static void CheckSecretCode(string code, RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Hashtable args = new Hashtable();
			args ["code"] = code;
			args ["hash"] = PlayerPrefs.GetString("hash");
			// reqError receives failures reported by Remoting itself; resSuccess receives every
			// server reply and still checks success, which must read "true" after ToString.
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: CheckSecretCode ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				// A reply without a success key throws here instead of reaching either callback;
				// the same holds for every reply handler below.
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: CheckSecretCode SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: CheckSecretCode ERROR, " + r["details"]);
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Authenticate", "checkSecretCode", args, resSuccess, reqError);
		}

		// Checks the current account's activation status.
		// Returns a Hashtable via the given callbacks.
		public static void CheckValidation(RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Hashtable args = new Hashtable();
			// Only the stored hash is sent; with none stored an empty string is sent.
			args ["hash"] = PlayerPrefs.GetString("hash");
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: CheckValidation ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: CheckValidation SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: CheckValidation ERROR, " + r["details"]);
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Authenticate", "checkValidation", args, resSuccess, reqError);
		}

		// Gets the top leaderboard entries of all registered users.
		// Returns a Hashtable via the given callbacks.
		public static void GetLeaderBoard(int level, int maxPlayers, RegisterKitCallback successCallback, RegisterKitCallback errorCallback)
		{
			if (instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Hashtable args = new Hashtable();
			args ["level"] = level;
			args ["max"] = maxPlayers;
			// The hash is added only for registered users, so free-mode or hashless players
			// request the board with just level and max.
			if (HasRegisteredUser()) {
				args ["hash"] = PlayerPrefs.GetString("hash");
			}
			Action<Hashtable> reqError = delegate (Hashtable r) {
				Debug.Log("RegisterKit: GetLeaderBoard ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate (Hashtable r) {
				if (r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: GetLeaderBoard SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: GetLeaderBoard ERROR, " + r["details"]);
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Leaderboard", "getLeaderboardByLevel", args, resSuccess, reqError);
		}

		// Logs out of the current user and reload the level.
		public static void LogOut() {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			// Order matters: the external logout runs first, then every local pref, including hash
			// and systemlanguage, is wiped, then scene 0 loads while this instance survives.
			FBConnect.LogOut();
			PlayerPrefs.DeleteAll();
			SceneManager.LoadScene(0);
		}

		// Deletes the registered user's account.
		// Returns a Hashtable via the given callbacks.
		public static void DeleteAccount(RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Hashtable args = new Hashtable();
			args ["hash"] = PlayerPrefs.GetString("hash");
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: DeleteAccount ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: DeleteAccount SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: DeleteAccount ERROR, " + r["details"]);
					// Persisting the suspended flag lets IsUserSuspended report it later without
					// another server call.
					if(r["status"].ToString() == "suspended") {
						PlayerPrefs.SetInt("suspended", 1);
						PlayerPrefs.Save();
					}
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Authenticate", "deleteAccount", args, resSuccess, reqError);
		}

		// Saves an composite image.
		public static void SaveCompositeImage(Hashtable data, RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: SaveCompositeImage ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: SaveCompositeImage SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: SaveCompositeImage ERROR, " + r["details"]);
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Image", "saveComposite", data, resSuccess, reqError);
		}

		// Registers a user with a Facebook Account.
		public static void RegisterWithFB(Hashtable form, RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: RegisterWithFB ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: RegisterWithFB SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: RegisterWithFB ERROR, " + r["details"]);
					if(r["status"].ToString() == "suspended") {
						PlayerPrefs.SetInt("suspended", 1);
						PlayerPrefs.Save();
					}
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Register", "registerByFacebook", form, resSuccess, reqError);
		}

		// Register a user with an Email Address.
		public static void RegisterWithEmail(Hashtable form, List<BinaryParam> binaryParams, RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: RegisterWithEmail ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: RegisterWithEmail SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: RegisterWithEmail ERROR, " + r["details"]);
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Register", "registerByEmail", form, binaryParams, resSuccess, reqError);
		}

		// Login via Email.
		public static void LoginWithEmail(string email, string password, RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Hashtable args = new Hashtable();
			args ["email"] = email;
			args ["password"] = password;
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: LoginWithEmail ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: LoginWithEmail SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: LoginWithEmail ERROR, " + r["details"]);
					if(r["status"].ToString() == "suspended") {
						PlayerPrefs.SetInt("suspended", 1);
						PlayerPrefs.Save();
					}
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Authenticate", "login", args, resSuccess, reqError);
		}

		// Refresh the user data.
		// Automatically calls RegisterKit.OnUserDataReady if success and/or RegisterKit.OnUserDataError if failed.
		public static void RefreshUserData() {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Debug.Log("RegisterKit: RefreshUserData ...");
			Hashtable args = new Hashtable();
			args ["hash"] = PlayerPrefs.GetString("hash");
			// A transport failure leaves PlayerPrefs untouched and only raises OnUserDataError.
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: RefreshUserData ERROR, " + r["details"]);
				Debug.Log("RegisterKit: GameMode switched to 'free' and lock back.");
				if(OnUserDataError != null) {
					OnUserDataError(r);
				}
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if (r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: RefreshUserData SUCCESS.");
					Debug.Log("RegisterKit: GameMode is " + r["gamemode"].ToString());
					// A status other than the four below raises neither event.
					switch (r["status"].ToString()) {
						case "success":
							Debug.Log("RegisterKit: Updating PlayerPrefs.");
							PlayerPrefs.SetString("gamemode", r["gamemode"].ToString());
							PlayerPrefs.Save();
							// The reply's data entry is cast to a Hashtable; StoreUserData writes
							// its hash and every listed key it contains.
							Hashtable data = (Hashtable)r["data"];
							instance.StoreUserData(data);
							if (OnUserDataReady != null) {
								OnUserDataReady(r);
							}
							break;
						case "notfound": 
							Debug.Log("RegisterKit: User not found. Clearing PlayerPrefs.");
                            // The language is read before DeleteAll wipes everything and is
                            // written back afterward, so it survives the reset along with the
                            // reply's gamemode.
                            string oldsys=LabelManager.currentLanguage;
							PlayerPrefs.DeleteAll();
                            PlayerPrefs.Save();
                            PlayerPrefs.SetString("systemlanguage", oldsys);
							PlayerPrefs.SetString("gamemode", r["gamemode"].ToString());
							PlayerPrefs.Save();
							if (OnUserDataReady != null) {
								OnUserDataReady(r);
							}
							break;
						case "nohash": 
							Debug.Log("RegisterKit: RefreshUserData, No hash provided.");
							// Without a hash, the unlock, validation and secret-code prefs return
							// to locked defaults, but other prefs such as scores are kept.
							PlayerPrefs.SetString("gamemode", r["gamemode"].ToString());
							PlayerPrefs.SetInt("unlocked", 0);
							PlayerPrefs.SetInt("validated", 0);
							PlayerPrefs.SetString("secretcode", string.Empty);
							PlayerPrefs.Save();
							if (OnUserDataReady != null) {
								OnUserDataReady(r);
							}
							break;
						case "suspended": 
							Debug.Log("RegisterKit: Account suspended!!!");
							// Even with success "true", a suspended status raises the error event
							// rather than the ready event.
							PlayerPrefs.SetInt("suspended", 1);
							PlayerPrefs.Save();
							if (OnUserDataError != null) {
								OnUserDataError(r);
							}
							break;
					}
				} else {
					Debug.Log("RegisterKit: RefreshUserData ERROR, " + r["details"]);
					Debug.Log("RegisterKit: GameMode is " + r["gamemode"].ToString());
					if(OnUserDataError != null) {
						OnUserDataError(r);
					}
				}
			};
			Remoting.Call("remote.Authenticate", "getUserData", args, resSuccess, reqError);
		}

		// Used internally after receiving user data to store it in player prefs.
		void StoreUserData(Hashtable data) {
			// The hash is written first; data must contain it or ToString throws before any other
			// key is stored.
			PlayerPrefs.SetString("hash", data["hash"].ToString());
			for (int i = 0; i < playerPrefs.Length; i++) {
				string key = playerPrefs[i].value;
				// Keys that are absent or null in data are skipped, so existing local values for
				// them remain.
				if (data[key] == null) {
					continue;
				}
				object value = data [key];
				switch (playerPrefs[i].type) {
					case RegisterKitDataNode.Type.Int:
                        Debug.Log(key);
                        // For Int keys containing "scorel" in any case, such as "scoreL3", a
                        // server value of 0 does not overwrite the local value; StopSession
                        // likewise treats 0 as no best score yet. Int32.Parse throws on text that
                        // is not an integer.
                        if (key.ToLower().Contains("scorel")){
                            int valeur = System.Int32.Parse(value.ToString());
                           
                            if (valeur == 0){
                                Debug.Log("Ok zero value detected for : " + key);
                            }else{
                                PlayerPrefs.SetInt(key, System.Int32.Parse(value.ToString()));
                            }
                        }else{
                            PlayerPrefs.SetInt(key, System.Int32.Parse(value.ToString()));
                        }
                        
						break;
					case RegisterKitDataNode.Type.Float:
						// Single.Parse reads the text with the current culture's number format.
						PlayerPrefs.SetFloat(key, System.Single.Parse(value.ToString()));
						break;
					case RegisterKitDataNode.Type.String:
						PlayerPrefs.SetString(key, value.ToString());
						break;
				}
			}
			PlayerPrefs.Save();
		}

		// Starts a game session. The Hashtable provided via the successCallback contains
		// the currently saved Player Prefs. So you can set your actual game.
		public static void StartSession(int level, RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if(instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			// With no registered user no request is made; successCallback receives success "false"
			// and status "nocampaign", so callers must check success.
			if(!HasRegisteredUser()) {
				Hashtable error = new Hashtable();
				error ["success"] = "false";
				error ["details"] = "No registered user yet.";
				error ["status"] = "nocampaign";
				successCallback(error);
				return;
			}
			Hashtable args = new Hashtable();
			args ["hash"] = PlayerPrefs.GetString("hash");
			args ["level"] = level;
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: StartSession ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: StartSession SUCCESS.");
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: StartSession ERROR, " + r["details"]);
					if(r["status"].ToString() == "suspended") {
						PlayerPrefs.SetInt("suspended", 1);
						PlayerPrefs.Save();
					}
					errorCallback(r);
				}
			};
			Remoting.Call("remote.GameSession", "start", args, resSuccess, reqError);
		}

		// Stops a game session. Saves dynamic playerprefs to server. Provide a success- and errorCallback!
		public static void StopSession(int level, int score, RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
            Debug.Log("Stop session for level : " + level);
            Debug.Log("with a score of : " + score);
            if (instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			// The last score and level are saved locally before the registration check, so they
			// are recorded for unregistered play too.
			PlayerPrefs.SetInt("lastScore", score);
			PlayerPrefs.SetInt("lastLevel", level);
            int oldbestscore = PlayerPrefs.GetInt("scoreL" + level);
            Debug.Log("Last best score for this level stored : " + oldbestscore);
            // A lower positive score replaces the best. With a best of 120, a score of 90 stores
            // 90, while 150 or 0 keeps 120. With no best yet (0), any score is stored, including
            // 0.
            if (oldbestscore == 0 || (score > 0 && score < oldbestscore)){
                Debug.Log("Ok we save the new best score for real : " + score);
                PlayerPrefs.SetInt("scoreL" + level, score);
            }
			
			PlayerPrefs.Save();
            Debug.Log("just to be sure this is the value stored in the playerprefs : " + PlayerPrefs.GetInt("scoreL" + level));
            // The local save above happens regardless; unregistered users then get status
            // "nocampaign" through successCallback and no request is sent.
            if (!HasRegisteredUser()) {
				Hashtable noCampaign = new Hashtable();
				noCampaign ["success"] = "false";
				noCampaign ["details"] = "No campaign active yet. Data saved locally.";
				noCampaign ["status"] = "nocampaign";
                Debug.Log("RK doesn't see regitered user -> save will fail...");
				successCallback(noCampaign);
				return;
			}
			string hash = PlayerPrefs.GetString("hash");
			// Packs level, hash and score into one string in uppercase hex; level 3 and score 255
			// give "3@" + hash + "#FF", and a score of -1 gives "#FFFFFFFF".
			string mask = (level + "@" + hash + "#" + score.ToString("X"));
			Hashtable args = new Hashtable();
			// Only the packed string is sent, with no separate hash, level or score fields.
			args ["data"] = mask;
			Action<Hashtable> reqError = delegate(Hashtable r) {
				Debug.Log("RegisterKit: StopSession ERROR, " + r["details"]);
				errorCallback(r);
			};
			Action<Hashtable> resSuccess = delegate(Hashtable r) {
				if(r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: StopSession SUCCESS. " + r["details"]);
					successCallback(r);
				} else {
					Debug.Log("RegisterKit: StopSession ERROR, " + r["details"]);
					if(r["status"].ToString() == "suspended") {
						PlayerPrefs.SetInt("suspended", 1);
						PlayerPrefs.Save();
					}
					errorCallback(r);
				}
			};
			Remoting.Call("remote.GameSession", "stop", args, resSuccess, reqError);
		}

		// Sends a password recovery mail.
		public static void SendLostPassword(string email, RegisterKitCallback successCallback, RegisterKitCallback errorCallback) {
			if (instance == null) {
				Debug.LogError("RegisterKit: No instance found.");
				return;
			}
			Hashtable args = new Hashtable();
			args ["email"] = email;
			// Transport failures are rewrapped into a new table with success "false" and status
			// "error", keeping only details.
			Action<Hashtable> reqError = delegate (Hashtable r) {
				Debug.Log("RegisterKit: SendLostPassword ERROR, " + r["details"]);
				Hashtable response = new Hashtable();
				response ["success"] = "false";
				response ["details"] = r["details"];
				response ["status"] = "error";
				errorCallback(response);
			};
			Action<Hashtable> resSuccess = delegate (Hashtable r) {
				if (r["success"].ToString() == "true") {
					Debug.Log("RegisterKit: SendLostPassword SUCCESS.");
					successCallback(r);
				} else {
					// Unsuccessful replies go to errorCallback unchanged, with no log and no
					// suspended handling.
					errorCallback(r);
				}
			};
			Remoting.Call("remote.Authenticate", "sendLostPassword", args, resSuccess, reqError);
		}
	}
}
