/*
 * Each frame, shows OT.fps with one decimal on this object's text sprite.
 */
using UnityEngine;
public class FPSCounter : MonoBehaviour
{
	private OTTextSprite sprite;

	void Start()
	{
		// Update assumes an OTTextSprite sits on the same GameObject.
		sprite = this.GetComponent<OTTextSprite>();
	}
	
	void Update()
	{
		sprite.text = "fps: " + OT.fps.ToString("F1");
	}
}
