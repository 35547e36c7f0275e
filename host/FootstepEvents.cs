// Stands in for the events in the player's walk and run clips: a footstep every 0.4 s while the Animator's VelX shows movement.
using UnityEngine;

class FootstepEvents : MonoBehaviour
{
	float _t;

	void Update()
	{
		if (GetComponent<Animator>().GetFloat("VelX") < 0.1f) { _t = 0f; return; }
		_t += Time.deltaTime;
		if (_t < 0.4f) return;
		_t = 0f;
		SendMessage("OnFootstep");
	}
}
