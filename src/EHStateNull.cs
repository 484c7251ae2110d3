/*
 * A state whose exit evaluation always returns 0.
 */
using UnityEngine;

public class EHStateNull : EHState
{
    public override int EvaluateExitState()
    {
        return 0;
    }
}
