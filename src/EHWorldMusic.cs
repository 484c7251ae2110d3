using UnityEngine;

public class EHWorldMusic : MonoBehaviour
{
    [SerializeField] private bool StopOnLeaveWorld = true;
    [SerializeField] private AudioClip[] AudioClips;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnDestroy()
    {

        if(StopOnLeaveWorld)
        {
            
        }

    }
}
