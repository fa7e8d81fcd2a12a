/*
 * Sends a pool bounce message with the parent pool's fill value when the player enters this
 * trigger while that pool holds sticky puke.
 */
using UnityEngine;
using Egg;
using Egg.Managers;
using Egg.Puke;
using Egg.Messages;

namespace Egg.World
{
public class BounceTrigger : MonoBehaviour
{
    private DynamicPukePool pool;

    /// <summary>
    /// One message instance is reused for every dispatch.
    /// </summary>
    private static CTriggerPlayerPoolBounce playerBounceMsg = new CTriggerPlayerPoolBounce();
    
    void Start()
    {
        pool = GetComponentInParent<DynamicPukePool>();
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {        
        if (other.gameObject.tag != "Player")
            return;
        
        if (pool.pukeType == PukeType.Sticky)
        {
            playerBounceMsg.fillValue = pool.FillValue;
            SollaVik.Messenger.Dispatch(playerBounceMsg);
        }
    }
}
}//namespace Egg.World
