/*
 * Shows the ranking for one level. Show asks RegisterKit for up to maxPlayers scores. The success
 * callback rebuilds the rows under content, marks the player's own row, appends an empty row and
 * opens the panel. When the player is within the listed range, the info panel switches to their
 * rank and time, and the back button switches it back. Both the back button and the error alert
 * end by raising OnBack.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DradaFen;

public class LeaderBoard : MonoBehaviour
{
    public delegate void LeaderBoardEvent();
    public LeaderBoardEvent OnBack;

    public PlayerInfoPanel infoPanel;
    public GameObject component;
    public Button backButton;
    public GameObject rowPrefab;
    public GameObject rowfirstPrefab;
    public GameObject rowUserPrefab;
    public GameObject rowEmptyPrefab;
    public GameObject content;
    public PlanetNav planetNav;

    private int currentLevel;
    public int maxPlayers = 30;
    private int maxUsernameLength = 20;
    /// <summary>
    /// Set on each successful load; it decides whether the info panel is switched to the ranking
    /// view and, on back, restored.
    /// </summary>
    private bool hasRanking;

    void Awake()
    {
        component.SetActive(false);
    }

    void Start()
    {
        backButton.onClick.AddListener(OnBackButtonDown);
    }

    void OnBackButtonDown()
    {
        if (hasRanking)
            infoPanel.ShowUserInfo();

        if (OnBack != null)
            OnBack();
    }
    
    public void Show(int level)
	{
        currentLevel = level;
		RegisterKit.GetLeaderBoard(currentLevel, maxPlayers, OnLeaderboardSuccess, OnLeaderboardError);
	}

    void OnLeaderboardSuccess(Hashtable res)
    {
        int index = 0;
        // A rank of -1 means the player has no entry, and a rank above maxPlayers falls outside
        // the list; in both cases no row is highlighted.
        int position = int.Parse(res["rank"].ToString());
        string positionString = string.Empty;
        string timeString = string.Empty;

        hasRanking = position != -1 && position <= maxPlayers;

        LeaderBoardRow[] rows = content.GetComponentsInChildren<LeaderBoardRow>(true);

        // Old rows, inactive ones included, are removed immediately rather than at frame end, so
        // they are gone before the new rows are added.
        foreach (LeaderBoardRow row in rows)
        {
            DestroyImmediate(row.gameObject);
        }

        foreach (Hashtable row in (ArrayList)res["scores"])
        {
            GameObject rowGO;
            bool isRanked = false;

            // The player's row is the one at index rank - 1, so rank 3 highlights the third row.
            // When the player is first, this takes precedence over the first-row prefab.
            if (position != -1 && position <= maxPlayers && index == position - 1) { 
				rowGO = Instantiate(rowUserPrefab); 
				timeString = row ["time"].ToString ();
				isRanked = true;
            } else if (index == 0) {
				rowGO = Instantiate(rowfirstPrefab);
			} else {
				rowGO = Instantiate(rowPrefab); 
			}

			RectTransform rowRectTransform = rowGO.GetComponent<RectTransform>();
            rowRectTransform.SetParent(content.transform);

            LeaderBoardRow rowc = rowGO.GetComponent<LeaderBoardRow>();

            if (rowc)
            {
                int currentPos = index + 1;

                string pos = currentPos.ToString();
                // Positions are zero-padded to three digits: 7 becomes 007, 42 becomes 042, and
                // 123 stays 123.
                if (currentPos < 100)
                    pos = "0" + currentPos.ToString();
                if (currentPos < 10)
                    pos = "00" + currentPos.ToString();

				string username = row["username"].ToString();
				// Usernames are cut to 20 characters before conversion.
				if (username.Length > maxUsernameLength) {
					username = username.Substring(0, maxUsernameLength);
				}

                rowc.positionField.text = pos + ".";
				rowc.usernameField.text = LeetConverter.ToLeet(username, 30) ;
                rowc.timeField.text = row["time"].ToString();
                rowc.isRanked = isRanked;
                
                if (isRanked)
                    positionString = pos;
            }

            // SetParent keeps the world transform, so the scale is reset to 1 to undo any scaling
            // from the new parent.
            rowRectTransform.localScale = new Vector3(1, 1, 1);
            index++;
        }

        // An empty row is appended after the scores on every load.
        GameObject emptyGO = Instantiate(rowEmptyPrefab);
        RectTransform rowTransform = emptyGO.GetComponent<RectTransform>();
        rowTransform.SetParent(content.transform);

        if (hasRanking)
            infoPanel.ShowRanking(positionString, timeString);

		component.SetActive(true);
	}

	void OnLeaderboardError(Hashtable res)
    {
        Alert.Show(LabelManager.GetLabel("error_service"), OnErrorAlert, "OK");
	}

	void OnErrorAlert(string status)
    {
        if (OnBack != null)
            OnBack();
    }

    public void Hide()
    {
        component.SetActive(false);
    }

    void Update ()
    {
		
	}
}
