using System;
using UnityEngine;

public class GazeButton : MonoBehaviour, IGazeActor
{
    public event Action OnClick;

    public CanvasGroup canvasGrp;
    public bool Active = true;
    public float gazeDuration = 1.5f;

    private bool gazed;
    private bool clicked;
    private float gazeTime;

    public RectTransform rectTransform
    {
        get { return transform as RectTransform; }
    }

    protected void Awake()
    {
        if (canvasGrp == null)
            canvasGrp = GetComponent<CanvasGroup>();
    }

    public void OnGazeIn(RaycastHit hit)
    {
        if (gazed)
            return;
        gazed = true;
        clicked = false;
        gazeTime = 0f;
    }

    public void OnGazeOut()
    {
        gazed = false;
        gazeTime = 0f;
    }

    public void OnSelect()
    {
        if (Active && OnClick != null)
            OnClick();
    }

    protected void Update()
    {
        if (!gazed || clicked || !Active)
            return;
        gazeTime += Time.deltaTime;
        if (gazeTime >= gazeDuration)
        {
            clicked = true;
            OnSelect();
        }
    }
}
