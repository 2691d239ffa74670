/*
 * Picks a flat sprite for whichever side of the object faces the camera, then turns the sprite
 * transform toward that camera. While playing, the work runs each Update against Camera.main;
 * otherwise it runs from OnRenderObject against Camera.current, the camera being rendered.
 */
using UnityEngine;
using System;

public class CubeyDude : MonoBehaviour {
	public enum AngleBehavior {
		Billboard,
		AngleSnappy
	}

	/// <summary>
	/// Index 0 is the front, 1 is both sides and 2 is the back; an index past the end falls back to
	/// the last entry, so one sprite shows from every side.
	/// </summary>
	public Sprite[] sprites;

	public Sprite topSprite;
	public Sprite bottomSprite;

	public Transform spriteTransform;
	public SpriteRenderer spriteRenderer;

	public int sides; //unused
	public bool angleLimit; //no effect on AngleSnappy

	public AngleBehavior angleBehavior;

	public float sideBias = 0.1f;

	void Update() {
		if (Application.isPlaying) {
			UpdateSprite();
		}
	}

	void OnRenderObject() {
		if (!Application.isPlaying) {
			UpdateSprite();
		}
	}

	void UpdateSprite () {
		Vector3 dir = new Vector3();
		Camera cam = Application.isPlaying ? Camera.main : Camera.current;
		if (cam != null && cam.gameObject.name != "PreRenderCamera") {
			dir = transform.position - cam.transform.position;

				// Each score is the dot of a face direction with the camera-to-object ray, so the
				// face pointing most at the camera scores lowest and wins. Example: with the
				// camera dead ahead, forward scores -1, back 1, the sides 0, and up and down 0.1,
				// so sprites[0] is chosen.
				float forwardness = Vector3.Dot(transform.forward, dir.normalized);
				float backwardness = Vector3.Dot(transform.forward * -1, dir.normalized);
				float rightness = Vector3.Dot(transform.right, dir.normalized);
				float leftness = Vector3.Dot(transform.right * -1, dir.normalized);
				// Infinity keeps a missing top or bottom sprite from ever being the minimum, and
				// sideBias makes those views win only by a margin over the sides.
				float upness = topSprite != null ? Vector3.Dot(transform.up, dir.normalized) + sideBias : Mathf.Infinity;
				float downness = bottomSprite != null ? Vector3.Dot(transform.up * -1, dir.normalized) + sideBias : Mathf.Infinity;
				float lowest = Mathf.Min(forwardness, backwardness, rightness, leftness, upness, downness);

				Sprite setSprite = null;

				// On a tie, the earlier branch in this chain wins.
				if (lowest == forwardness) {
					setSprite = sprites[0];
				} else if (lowest == leftness) {
					// Left mirrors the side sprite with a negative X scale; right forces the scale
					// positive.
					setSprite = sprites[Math.Min(1, sprites.Length - 1)];
					Vector3 scale = spriteTransform.localScale;
					scale.x = Mathf.Abs(scale.x) * -1;
					spriteTransform.localScale = scale;
				} else if (lowest == backwardness) {
					setSprite = sprites[Math.Min(2, sprites.Length - 1)];
				} else if (lowest == rightness) {
					setSprite = sprites[Math.Min(1, sprites.Length - 1)];
					Vector3 scale = spriteTransform.localScale;
					scale.x = Mathf.Abs(scale.x);
					spriteTransform.localScale = scale;
				} else if (topSprite && lowest == upness) {
					setSprite = topSprite;
				} else if (bottomSprite && lowest == downness) {
					setSprite = bottomSprite;
				}

				if (setSprite != null && spriteRenderer.sprite != setSprite) {
					spriteRenderer.sprite = setSprite;
				}

			switch (angleBehavior) {
				case AngleBehavior.Billboard:
					// With angleLimit on, only the local yaw is kept, so the sprite never tilts.
					spriteTransform.LookAt(cam.transform.position, transform.up);
					if (angleLimit) {
						spriteTransform.localEulerAngles = new Vector3 (0, spriteTransform.localEulerAngles.y, 0);
					}
					break;
				case AngleBehavior.AngleSnappy:
					Vector3 forward = transform.forward;
					Vector3 up = transform.up;

					if (lowest == forwardness) {
						forward = transform.forward * -1;
					} else if (lowest == backwardness) {
						forward = transform.forward;
					} else if (lowest == leftness) {
						forward = transform.right;
					} else if (lowest == rightness) {
						forward = transform.right * -1;
					} else if (lowest == upness) {
						forward = transform.up * -1;
						up = transform.forward;
					} else if (lowest == downness) {
						forward = transform.up;
						up = transform.forward;
					}

					forward = (dir * -1).normalized;
					// The sprite faces back along the camera ray, with the object's forward as up
					// when the top or bottom face won.
					spriteTransform.rotation = Quaternion.LookRotation(forward, up);
					break;
			}
		}
	}
}
