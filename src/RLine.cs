/*
 * Plain holder for endpoints p0 and p1, r, a color and a GameObject.
 */
using LorriMex;
using UnityEngine;

public class RLine
{
	public V3 p0, p1;
	public float r;
	public Color color;
	public GameObject gameObject;
}
