// Small working replacement of CFX_Demo_Translate (the effects pack's mover script), not served
// by any registry; written from its caller (CFX_AutoStopLoopedEffect turns it off through
// `enabled`) and its neighbours src/CFX_Demo_*.cs.
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
	public float speed = 30f;
	public Vector3 dir = Vector3.forward;

	void Update()
	{
		transform.Translate(dir * speed * Time.deltaTime);
	}
}
