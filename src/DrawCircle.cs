/*
 * Sweeps the material's _Rad from 0 to 1 again and again, and keeps the mesh's render queue diff
 * above the target widget's draw call.
 */
using UnityEngine;

public class DrawCircle : MonoBehaviour
{
    public float _speed = 0.3f;
    public MeshRenderer _ren;
    public float _t;

    public UIWidget _target;
    public int diff;

    void Awake()
    {
        _ren = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        _ren.material.SetFloat("_Rad", _t);
        if (null != _target.drawCall)
        {
            _ren.material.renderQueue = _target.drawCall.renderQueue + diff;
        }
        _t += Time.deltaTime * _speed;
        // At speed 0.3, one sweep takes about 3.3 seconds.
        if (1f < _t) _t = 0f;
    }
}
