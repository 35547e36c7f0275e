using UnityEngine;

public class Rotayshun : MonoBehaviour
{
	public float duration = 1f;
	public Color color0 = Color.red;
	public Color color1 = Color.blue;
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(0.0f,10f*Time.deltaTime,0.0f, Space.World);	// rotates the light in the center of the room
		
		// c goes from 0 to 1 and back over twice duration; zero duration divides by zero.
		float c = Mathf.PingPong (Time.time, duration) / duration;
		light.color = Color.Lerp (color0, color1, c);
	}
}
