using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AtmosphericSpaceship : MonoBehaviour
{
    private Vector3 inPos;
    private Vector3 outPos;
    public float distance = 0;
    public float speed = 1;

    private Vector3 oPos;
    private float t;

    private bool firstTime = true;
    private bool started = false;
    // Use this for initialization

    protected IEnumerator Start()
    {
        yield return new WaitForSeconds(0.2f);
        oPos = transform.position;
        inPos = oPos;
        outPos = oPos - transform.forward * this.distance;
        t = 0;
        started = true;
    }

    // Update is called once per frame
    protected void Update()
    {
        if (!started)
            return;
        t += Time.deltaTime * speed;

        transform.position = Vector3.Lerp(inPos, outPos, t);
        if (t >= 1)
        {
            GameObject.Destroy(gameObject);
        }
    }
}
