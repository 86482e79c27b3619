/*
 * Each frame, copies the four corner colours into the mesh's vertex colours in the order
 * left-bottom, right-top, right-bottom, left-top.
 */
using UnityEngine;

public class QuadColor : MonoBehaviour
{
	public MeshFilter filter;

	public Color colorLeftTop = Color.gray;
	public Color colorRightTop = Color.gray;
	public Color colorRightBottom = Color.gray;
	public Color colorLeftBottom = Color.gray;

	// Update is called once per frame
	void Update()
	{
		filter.mesh.colors = new Color[]{ colorLeftBottom, colorRightTop ,colorRightBottom, colorLeftTop};
	}
}
