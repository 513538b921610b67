/*
 * Shows or hides an Image that starts hidden. It uses the locked sprite when the stored game mode
 * is "free" and the unlock sprite otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using DradaFen;

public class LockIcon : MonoBehaviour {

    public Image component;
	public Sprite lockedTexture;
    public Sprite unlockTexture;

    void Awake()
    {
        component.gameObject.SetActive(false);
    }

    void Start()
    {
        
    }

    void OnEnable()
    {
        
    }



    void OnDisable()
    {
        
    }

    /// <summary>
    /// Shows the icon with whatever sprite was last set, without rechecking the game mode.
    /// </summary>
    void OnSecretCodeCancel()
    {
        component.gameObject.SetActive(true);
    }

    public void Show()
    {
        if (PlayerPrefs.GetString("gamemode") == "free")
            component.sprite = lockedTexture;
        else
            component.sprite = unlockTexture;

        component.gameObject.SetActive(true);
    }

    public void Hide()
    {
        component.gameObject.SetActive(false);
    }

    void Update()
    {
        
    }
}
