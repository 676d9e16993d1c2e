/*
 * Runs position and scale animations as coroutines on one object that survives scene loads,
 * reached through the static Instance set in Awake. Ease, EaseGlobal and Scale share one pattern:
 * each frame they turn elapsed time into a 0..1 progress, pass it through Easings.Interpolate and
 * blend start and end, then snap to the end value and run the optional callback. SpringScale
 * instead steps a damped spring toward scale 1 for 1.5 seconds.
 */
using System.Collections;
using UnityEngine;

public class Easer : MonoBehaviour {
	public static Easer Instance { get; private set; }

	void Awake() {
		Instance = this;
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public Coroutine Ease(Easings.Functions function, Transform transform, Vector2 startPos, Vector2 finalPos, float easeTime, System.Action callback = null) {
        return StartCoroutine(DoEase(function, transform, startPos, finalPos, easeTime, callback));
    }

    public Coroutine EaseGlobal(Easings.Functions function, Transform transform, Vector2 startPos, Vector2 finalPos, float easeTime, System.Action callback = null) {
        return StartCoroutine(DoEaseGlobal(function, transform, startPos, finalPos, easeTime, callback));
    }

	public Coroutine SpringScale(GameObject gameObject, float amount) {
		return StartCoroutine(DoSpringScale(gameObject, amount));
	}

    public Coroutine Scale(Easings.Functions function, Transform transform, Vector2 startScale, Vector2 endScale, float easeTime, System.Action callback = null)
    {
        return StartCoroutine(DoScale(function, transform, startScale, endScale, easeTime, callback));
    }

    /// <summary>
    /// Same timing as DoEase, applied to localScale.
    /// </summary>
    IEnumerator DoScale(Easings.Functions function, Transform transform, Vector2 startScale, Vector2 endScale, float easeTime, System.Action callback)
    {
        float startTime = Time.time;
        float t = 0;
        float p = 0.0f;
        float x = 0;
        while (t < easeTime)
        {
            p = t / easeTime;

            x = Easings.Interpolate(p, function);
            if (transform != null)
            {
                transform.localScale = startScale + (endScale - startScale) * x;
            }
            else
            {
                yield break;
            }

            t = Time.time - startTime;
            yield return null;
        }
        if (transform != null)
        {
            transform.localScale = endScale;
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Progress is elapsed over easeTime, e.g. 0.3 s into a 0.75 s ease gives p = 0.4; an easeTime
    /// of 0 skips the loop and snaps at once. If the transform is destroyed mid-ease the coroutine
    /// stops and the callback never runs. The Vector2 widens to a Vector3 with z = 0.
    /// </summary>
    IEnumerator DoEase(Easings.Functions function, Transform transform, Vector2 startPos, Vector2 finalPos, float easeTime, System.Action callback) {
        float startTime = Time.time;
        float t = 0;
        float p = 0.0f;
        float x = 0;
        while(t < easeTime) {
            p = t / easeTime;

            x = Easings.Interpolate(p, function);
            if (transform != null) {
                transform.localPosition = startPos + (finalPos - startPos) * x;
            } else {
                yield break;
            }

            t = Time.time - startTime;
            yield return null;
        }
        if (transform != null) {
            transform.localPosition = finalPos;
        }
        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Same as DoEase but in world space.
    /// </summary>
    IEnumerator DoEaseGlobal(Easings.Functions function, Transform transform, Vector2 startPos, Vector2 finalPos, float easeTime, System.Action callback)
    {
        float startTime = Time.time;
        float t = 0;
        float p = 0.0f;
        float x = 0;
        while (t < easeTime)
        {
            p = t / easeTime;

            x = Easings.Interpolate(p, function);
            if (transform != null)
            {
                transform.position = startPos + (finalPos - startPos) * x;
            }
            else
            {
                yield break;
            }

            t = Time.time - startTime;
            yield return null;
        }
        if (transform != null)
        {
            transform.position = finalPos;
        }
        if (callback != null)
        {
            callback();
        }
    }

	/// <summary>
	/// Starts with velocity amount and ends after 1.5 s without snapping to 1; the swing then
	/// decays as e^(-zeta*omega*t) = e^(-3.6), about 3%.
	/// </summary>
	IEnumerator DoSpringScale(GameObject gameObject, float amount) {
		float v = amount;
		float startTime = Time.time;
		while (Time.time - startTime < 1.5f) {
			if (gameObject != null) {
				v = SpringScaleHelper(gameObject, 1, 0.1f, 24, v);
			} else {
				yield break;
			}

			yield return true;
		}
	}

	/// <summary>
	/// One implicit Euler step of a spring toward xt, stable even on long frames; reads only the x
	/// scale, writes it to all axes and returns the new velocity. At 60 fps, h = 1/60 gives c =
	/// 1.08, i = 0.16, z ≈ 0.806.
	/// </summary>
	float SpringScaleHelper(GameObject obj, float xt, float zeta, float omega, float v) {
		float x = obj.transform.localScale.x;
		float h = Time.deltaTime;
		float c = 1.0f + 2.0f * h * zeta * omega;
		float d = omega * omega;
		float f = h * d;
		float i = h * f;
		float z = 1.0f / (c + i);
		float xp = c * x + h * v + i * xt;
		float vp = v + f * (xt - x);
	 	obj.transform.localScale = new Vector3(xp * z, xp * z, xp * z);
		return vp * z;
	} 
}
