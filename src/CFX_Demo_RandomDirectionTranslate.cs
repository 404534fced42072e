/*
 * Moves the object each frame in local space along a direction randomized at Start, optionally
 * adding gravity.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour
{
	public bool gravity = false;
	public float speed = 30f;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;
	Vector3 dir;
	
	void Start()
	{
		dir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
		// An axis of (0,0,1) keeps only the random z component, and the result is not
		// renormalized.
		dir.Scale(axis);
		dir += baseDir;
	}
	
	void Update()
	{
		transform.Translate(dir * speed * Time.deltaTime);
		if (gravity)
		{
			transform.Translate(Physics.gravity * Time.deltaTime);
		}
	}

}
