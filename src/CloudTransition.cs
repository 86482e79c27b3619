/*
 * Moves the object around its starting local position, with x on a cosine and y on a sine, each
 * with its own speed and amplitude.
 */
using UnityEngine;

public class CloudTransition : MonoBehaviour
{
    private Vector3 _basePos;

    public float xSpeed;
    public float xAmp;
    public float ySpeed;
    public float yAmp;

    private float p;
    private float t;

    // Use this for initialization
    void Awake()
    {
        _basePos = this.transform.localPosition;

        // A random phase keeps several clouds out of step with each other.
        p = Random.Range(0f, 10f);

    }

    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime;

        float x = Mathf.Cos(p + t * xSpeed) * xAmp;
        float y = Mathf.Sin(p + t * ySpeed) * yAmp;

        this.transform.localPosition = _basePos + new Vector3(x, y, 0);

    }
}
