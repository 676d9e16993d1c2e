/*
 * Plays an endlessly repeating squash-and-bounce animation on this object with DOTween, built once
 * in Start.
 */
using UnityEngine;
using DG.Tweening;

public class Bouncer : MonoBehaviour {
	// Use this for initialization
	void Start () {
		float defaultPosY = transform.localPosition.y;
		float delay = 10;

		Sequence sequence = DOTween.Sequence();
        // The 1 + delay = 11 second wait comes first, so each bounce starts at 11 s, and the
        // position steps then run back to back for 0.1 + 0.2 + 0.1 + 4 × 0.08 = 0.72 s.
        sequence.AppendInterval(1+delay);
        
        // Moves are offsets from the starting local y, and the last step returns there, so the
        // object rests where it began after each pass.
        sequence.Append(transform.DOLocalMoveY(defaultPosY - 6,0.1f).SetEase(Ease.OutQuad));
        sequence.Append(transform.DOLocalMoveY(defaultPosY +6,0.2f).SetEase(Ease.OutQuad));
        sequence.Append(transform.DOLocalMoveY(defaultPosY,0.1f).SetEase(Ease.InQuad));
        sequence.Append(transform.DOLocalMoveY(defaultPosY-2.4f,0.08f).SetEase(Ease.OutQuad));
        sequence.Append(transform.DOLocalMoveY(defaultPosY,0.08f).SetEase(Ease.InQuad));
        sequence.Append(transform.DOLocalMoveY(defaultPosY+2.4f,0.08f).SetEase(Ease.OutQuad));
        sequence.Append(transform.DOLocalMoveY(defaultPosY,0.08f).SetEase(Ease.InQuad));
        // Scale tweens are inserted at fixed times on the sequence, but the follow-up tweens made
        // in the OnComplete callbacks are separate tweens and not part of the sequence's timeline.
        sequence.Insert(1+delay, transform.DOScaleY(0.7f,0.1f).OnComplete(() => {
        	transform.DOScaleY(1.05f, 0.2f); }));
        sequence.Insert(1.4f+delay, transform.DOScaleY(0.9f,0.08f).SetEase(Ease.OutQuad).OnComplete(() => {
        	// Each step starts when the one before it completes.
        	transform.DOScaleY(1f, 0.08f).SetEase(Ease.InQuad).OnComplete(() => {
        	transform.DOScaleY(1.1f, 0.08f).SetEase(Ease.InQuad).OnComplete(() => {
        	transform.DOScaleY(1f, 0.08f).SetEase(Ease.InQuad); }); }); }));
        sequence.Insert(1 + delay, transform.DOScaleX(1.05f,0.1f).SetEase(Ease.OutQuad).OnComplete(() => {
        	transform.DOScaleX(0.9f, 0.2f).OnComplete(() => {
        	transform.DOScaleX(1f, 0.1f); }); }));
        sequence.Insert(1.56f+delay, transform.DOScaleX(0.95f,0.08f).SetEase(Ease.OutQuad).OnComplete(() => {
        	transform.DOScaleX(1f, 0.08f).SetEase(Ease.InQuad); }));
        // -1 loops forever, and each loop replays the 11-second wait.
        sequence.SetLoops(-1);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
