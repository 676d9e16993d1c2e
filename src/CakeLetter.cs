/*
 * Shows one letter as a sprite taken from DecorationsManager, dims and shrinks it while selected,
 * and eases it to a new position on request.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
public class CakeLetter : MonoBehaviour {
	public string letter = string.Empty;
	/// <summary>
	/// Non-null while a move is running; MoveTo ignores new targets until the move finishes and
	/// clears it.
	/// </summary>
	public Coroutine moveCoroutine {get;private set;}
	private TextMesh letterTextMesh;
	private SpriteRenderer letterSprite;
	private Color defaultColor = Color.white;
	private Vector2 defaultScale;
	private Coroutine scaleCoroutine;
	private bool selected = false;


	void Awake () {
		letterSprite = GetComponent<SpriteRenderer> ();
	}

	void Start() {
		// Baseline scale that selecting and deselecting animate around; selecting shrinks the
		// letter to 80% of it.
		defaultScale = transform.localScale;
	}

	public void SetLetter(string l) {
		letter = l;
		letterSprite.sprite = DecorationsManager.GetCurrentLetter(letter);
	}

	public void UpdateDecoration() {
		letterSprite.sprite = DecorationsManager.GetCurrentLetter(letter);
	}

	public void SetSelected() {
		// The selected flag makes repeated calls do nothing until SetDefault clears it.
		if (!selected) {
			letterSprite.color = new Color (defaultColor.r,defaultColor.g,defaultColor.b,0.5f);

			if(scaleCoroutine != null) {
				StopCoroutine (scaleCoroutine);
			}

			scaleCoroutine = Easer.Instance.Scale(Easings.Functions.BackEaseOut, transform, defaultScale, defaultScale * 0.8f,0.2f);

			selected = true;
		}
	}

	public void SetDefault() {
		if (selected) {
			if(scaleCoroutine != null) {
				StopCoroutine (scaleCoroutine);
			}

			// Deselecting eases from the current scale, so it starts from wherever an unfinished
			// shrink left off.
			scaleCoroutine = Easer.Instance.Scale(Easings.Functions.Linear, transform, transform.localScale, defaultScale,0.1f);

			letterSprite.color = defaultColor;
			selected = false;
		}
	}

	public void MoveTo(Vector3 finalPos) {
		if (moveCoroutine == null) {
			moveCoroutine = StartCoroutine(DoMoveTo(finalPos));
		}		
	}

	IEnumerator DoMoveTo(Vector3 finalPos) {
		float startTime = Time.time;
		Vector3 startPos = transform.position;
		float t = 0;
		float easeTime = 0.5f;
		while (t <= easeTime) {
			t = Time.time - startTime;
			// p goes from 0 to 1 over 0.5 seconds; the last pass can run past the end, so the
			// position is snapped to finalPos after the loop.
			float p = Easings.QuarticEaseInOut(t / easeTime);
			transform.position = startPos + (finalPos - startPos) * p;
			yield return null;
		}

		transform.position = finalPos;
		moveCoroutine = null;
	}

	void Update() {
	}
}
