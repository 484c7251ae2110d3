/*
 * Networked variant of the game state, adding nothing to EHGameState.
 */
using UnityEngine;

namespace VeldeTra.ProjectHolo.Network
{
    public class EHNetworkedGameState : EHGameState
    {
        
    }
}
