/*
 * Cycles this object's Image through the sprites array on each button click, wrapping after the
 * last sprite, then raises OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomToggle : MonoBehaviour
{
    public Button button;
    public Sprite[] sprites;
    private int cIndex;
    private int _selectedIndex;
    public CustomToggleEvent OnClick;
    public int selectedIndex
    {
        get { return _selectedIndex; }
        set
        {
            _selectedIndex = value;
            cIndex = _selectedIndex;
            GetComponent<Image>().sprite = sprites[_selectedIndex];
        }
    }

    void Awake ()
    {
        button.onClick.AddListener(OnButtonClicked);
	}

	void Start ()
    {
		
	}

    void OnButtonClicked()
    {
        // With three sprites, cIndex goes 0, 1, 2, 0. The setter syncs cIndex, so an external set
        // resumes cycling from that index.
        cIndex++;
        if (cIndex >= sprites.Length) cIndex = 0;

        selectedIndex = cIndex;

        if (OnClick != null) OnClick();
    }
	
	void Update ()
    {
		
	}

    public delegate void CustomToggleEvent();
}
