/*
 * Animates one burst particle: on Start it moves to a local target over the given duration and
 * ease, can rotate and fade on the way, then shrinks to nothing and destroys itself. isImage
 * decides whether an Image or a SpriteRenderer is driven, and rotation applies only to images.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExcitingBurstMoveAnimation : MonoBehaviour
{
    public Vector3 target;
    public float duration;
    public Ease type;
    public bool rotates;
    public bool fades;
    public bool isImage = true;
    private Image image;

    // Start is called before the first frame update
    void Start()
    {
        if(isImage)
        {
            image = GetComponent<Image>();
            // Starts from an opaque material.
            image.material.color = Color.white;
        }
        transform.localRotation = Quaternion.identity;
        transform.DOLocalMove(target, duration).SetEase(type).OnComplete(() =>
        {
            transform.DOScale(Vector3.zero, .30f);
        });
        if(rotates && isImage)
        {
            GetComponent<RectTransform>().DORotate(new Vector3(0, 0, -180f), duration, RotateMode.Fast);
        }
        if(fades && isImage)
        {
            image.DOFade(0f, duration);
        }
        if(fades && !isImage)
        {
            GetComponent<SpriteRenderer>().material.DOFade(0f, duration);
        }
        // Waits 0.01 s beyond the move plus the 0.30 s shrink, so the shrink finishes before the
        // object is removed.
        Destroy(this.gameObject, duration + .31f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
