/*
 * Makes two cubes bounce endlessly by the same offset, one using the DOMove shortcut, the other a
 * generic getter/setter tween.
 */
using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour
{
    public Transform cubeA;

    public Transform cubeB;

    void Start()
    {
        DOTween.Init(false, true, DG.Tweening.LogBehaviour.ErrorsOnly);

        // SetRelative turns the target into an offset from the start position, and Yoyo with -1
        // loops reverses direction forever.
        cubeA.DOMove(new Vector3(-2f, 2f, 0f), 1f).SetRelative().SetLoops(-1, LoopType.Yoyo);


        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2f, 2f, 0f), 1f).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
