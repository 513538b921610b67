using UnityEngine;
using DG.Tweening;

public class FoodBot : MonoBehaviour
{
    private GameManager gameMgr;
    private bool activated;
    private bool moveToTarg;
    private bool firstSetup = true;
    private Camera cam;
    private Transform tr;
    private Transform camTr;

    // Use this for initialization
    private void Start()
    {
        gameMgr = GameManager.Instance;
        gameMgr.GameStateChanged += this.OnGameStateChanged;
        cam = Camera.main;
        camTr = cam.transform;
        tr = transform;

        activated = false;
        gameObject.SetActive(false);
    }

    private void OnGameStateChanged(GameState s)
    {
        switch (s)
        {
            case GameState.BACK_TO_PITSTOP:
                EnableBot();
                break;
        }
    }

    private void EnableBot()
    {
        gameObject.SetActive(true);
        activated = true;
        tr.localPosition = new Vector3(0.56f, 0.006f, 0.934f) + (Vector3.right * 5);
        tr.forward = Vector3.forward;
        var targ = new Vector3(0.56f, 0.006f, 0.934f);
        tr.DOLocalMove(targ, 1f).SetDelay(2f).SetEase(Ease.OutExpo).OnComplete(delegate
        {
            SoundPoolManager.GetInstance().PlaySound2D("foodbot1", 0.75f, 1.05f);
        }
        );

    }

    // Update is called once per frame
    private void Update()
    {
    }

    protected void OnDestroy()
    {
        gameMgr.GameStateChanged -= this.OnGameStateChanged;
        gameMgr = null;
    }
}
