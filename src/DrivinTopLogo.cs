using UnityEngine;

public class DrivinTopLogo : MonoBehaviour
{
    private float angle;

    // Update is called once per frame
    protected void Update()
    {
        angle += Time.deltaTime;
        var norm = (Mathf.Cos(angle) + 1) * 0.5f;
        transform.localRotation = Quaternion.Euler(0, Mathf.Lerp(-90f, 90f, norm), 0);
    }
}
