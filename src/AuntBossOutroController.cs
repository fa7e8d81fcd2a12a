/*
 * Plays the closing sequence after the aunt boss. It announces the start, takes input and movement
 * away from the player, then runs two four-second tweens at once: one slides a centre point from
 * the player to the camera, and the other spins the player outward around that point. After four
 * seconds it reports the level as complete and opens the score panel.
 */
using DG.Tweening;
using Egg.CameraSystem;
using Egg.Characters.Player;
using Egg.Messages;
using Egg.Player;
using Egg.UI;
using Egg.UI.Panels;
using SollaVik;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0618 // Type or member is obsolete
public class AuntBossOutroController : MonoBehaviour
{
    bool _wait;

    public void BeginOutro ()
    {
        StartCoroutine(OutroRoutine());
    }

    IEnumerator OutroRoutine ()
    {
        Messenger.Dispatch(new AOutroStart());
        PlayerInputController.instance.isAcceptingInput = false;
        PlayerController player = PlayerController.instance;
        player.enabled = false;

        Vector2 pos = player.transform.position;
        DOTween.To(delegate { return pos; }, delegate (Vector2 x) {
            pos = x;
        }, (Vector2)CameraController.Instance.transform.position, 4f);

        DOTween.To(delegate { return 0f; }, delegate(float x) {
            // x runs from 0 to 11 over four seconds, with angle x*x radians and radius x; at x = 2
            // the player sits 2 units from the centre at 4 radians.
            player.transform.position = pos + new Vector2(Mathf.Cos(x * x), Mathf.Sin(x * x)) * x;
            // 57.29578 degrees per radian turns the same x*x angle into a Z rotation, so the
            // sprite turns with its orbit.
            player.transform.rotation = Quaternion.Euler(0, 0, x * x * 57.29578f);
        }, 11f, 4f);

        // Matches both tween durations, so completion fires only once the spiral has ended.
        yield return new WaitForSeconds(4f);
        Messenger.Dispatch(new NLevelCompleted());
        UIController.instance.Show<ScorePanel>();
    }
}
