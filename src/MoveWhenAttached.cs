/*
 * Tweens an object between two points depending on whether the player is attached: on each change
 * of the checker's state, the running tween is killed and a new linear tween of duration seconds
 * starts from the current position, toward endPoint when attached and startPoint when detached. If
 * a LegsController is present, its animator plays Jump at the start and Land on completion.
 */
using Egg.World;
using UnityEngine;
using DG.Tweening;

public class MoveWhenAttached : MonoBehaviour
{
    public float duration = 2;

    public PlayerAttachedChecker playerAttached;

    public GameObject startPoint;
    public GameObject endPoint;

    /// <summary>
    /// Starting true means that a player who is not attached on the first frame still triggers a
    /// move to startPoint.
    /// </summary>
    bool _wasAttached = true;
    Tween _tween;
    Vector3 _fromPosition;

    // Use this for initialization
    void Start()
    {

    }

    void MoveUpdate(float percent, GameObject point)
    {
        // The target is read on every tween step, so a moving point is followed. Example: from
        // (0,0,0) toward (4,0,0) at percent 0.25 gives (1,0,0).
        var afterPos = point.transform.position;

        var diff = afterPos - _fromPosition;

        transform.position = _fromPosition + diff * percent;
    }

    void MoveComplete()
    {
        var legs = GetComponent<LegsController>();
        if (legs != null)
        {
            legs.legsAnimator.SetTrigger("Land");
            D.Log("Landed");
        }
        D.Log("MoveComplete");
    }

    // Update is called once per frame
    void Update()
    {
        if (playerAttached.isPlayerAttached)
        {
            if (!_wasAttached)
            {
                var legs = GetComponent<LegsController>();
                if (legs != null)
                {
                    legs.legsAnimator.SetTrigger("Jump");
					D.Log("Jumped");
                }
                // Killing the old tween before capturing _fromPosition keeps two tweens from
                // writing the position at once, and a reversal mid-move starts from wherever the
                // object is.
                _tween.Kill();
                _fromPosition = transform.position;
                // The tween only drives a value from 0 to 1; MoveUpdate turns that fraction into a
                // position.
                _tween = DOTween.To(() => 0f, (x) =>
                {
                    MoveUpdate(x, endPoint);
                }, 1f, duration).SetEase(Ease.Linear).OnComplete(MoveComplete);
            }
            _wasAttached = true;
        }
        else
        {
            if (_wasAttached)
            {
                var legs = GetComponent<LegsController>();
                if (legs != null)
                {
                    legs.legsAnimator.SetTrigger("Jump");
					D.Log("Jumped");
                }
                _tween.Kill();
                _fromPosition = transform.position;
                _tween = DOTween.To(() => 0f, (x) =>
                {
                    MoveUpdate(x, startPoint);
                }, 1f, duration).SetEase(Ease.Linear).OnComplete(MoveComplete);
            }
            _wasAttached = false;
        }
    }
}
