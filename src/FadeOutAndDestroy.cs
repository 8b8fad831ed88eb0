using UnityEngine;

/// <summary>
/// This script, which can be attached to a game object 
/// with a text mesh, causes its text to slowly fade away.
/// </summary>
public class FadeOutAndDestroy : MonoBehaviour {
  TextMesh target;
  public float intensity = 1;
  private Color color;
  private float offset = -1;

  void Start () {
		target = GetComponent<TextMesh>();
		color = target.color;
	}

  /// Updates the object each frame.
	void Update () {
		// Alpha falls by intensity per second, so full alpha at intensity 1 fades out in one
		// second.
		color.a += offset * intensity * Time.deltaTime;
    if (color.a < 0) {
			color.a = 0;
			offset = 1;
      // Removal happens at frame end, so the clamped color below still applies.
      Destroy(gameObject);
		}
		target.color = color;
	}
}
