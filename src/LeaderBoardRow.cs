/*
 * Leaderboard row that keeps its avatar hidden while a ranked row downloads the picture URL stored
 * in PlayerPrefs. A failed download uses defaultPicture instead, and the avatar appears either
 * way.
 */
using System.Collections;
using System.Collections.Generic;
using DradaFen;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardRow : MonoBehaviour
{
    public GameObject avatar;

    public RawImage avatarPicture;
    public Text positionField;

    public Text usernameField;
    public Text timeField;
    public Texture defaultPicture;
    public bool isRanked;


    void Awake ()
    {
        if (avatar)
            avatar.SetActive(false);
	}

    void Start()
    {
        if (isRanked)
            LoadPicture();
    }

	public void LoadPicture ()
    {
		// An empty stored URL starts no download, so the avatar stays hidden.
		if (PlayerPrefs.GetString ("picture") != string.Empty) { 
			StartCoroutine(LoadAvatarFromURL(PlayerPrefs.GetString("picture")));
		}
	}

	IEnumerator LoadAvatarFromURL(string url)
	{
		WWW imgreq = new WWW(url);
		yield return imgreq;

		if(imgreq.error != null) {
			avatarPicture.texture = defaultPicture;
		} else {
			// LoadImageIntoTexture resizes this 200x200 texture to the downloaded image's
			// dimensions.
			Texture2D tAvatarPicture = new Texture2D (200, 200);
			imgreq.LoadImageIntoTexture (tAvatarPicture);
			avatarPicture.texture = tAvatarPicture;
		}

		if (avatar)
			avatar.SetActive (true);
	}
}
