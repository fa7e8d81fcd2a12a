/*
 * Hides this object's children one by one in hierarchy order, starting on the first frame:
 * whenever more than disappearTime seconds have built up, the next child is deactivated and the
 * timer restarts from zero. Once every child is hidden Update does nothing; with 0.1 and five
 * children the bridge is gone after roughly half a second.
 */
using UnityEngine;
using System.Collections.Generic;
public class DisappearingBridge : MonoBehaviour
{
    public float disappearTime = 0.1f;

    int _nextDisappearingBridgeBit;
    float _timeSinceLastDisappeared;

    List<GameObject> _bridgeBits;
    void Start()
    {

    }

    void Update()
    {
        if (_nextDisappearingBridgeBit < transform.childCount)
        {
            _timeSinceLastDisappeared += Time.deltaTime;
            if (_timeSinceLastDisappeared > disappearTime)
            {
                transform.GetChild(_nextDisappearingBridgeBit).gameObject.SetActive(false);

                _timeSinceLastDisappeared = 0;
                _nextDisappearingBridgeBit++;
            }
        }
    }

}
