/*
 * Training mode options: the opponent's wake-up action, blocking rule and stance, recording state
 * and time scale.
 */
namespace VeldeTra.Training
{
    public enum EOpponentAwakeType
    {
        None,
        Attack,
        Grab,
        Burst,
        BackStep,
        Super
    }

    public enum EOpponentBlock
    {
        None,
        BlockAll,
        BlockFirst,
        BlockAfterFirst,
        BlockLow,
        BlockHigh,
        /// <summary>
        /// Equals 6, the number of blocking options above it.
        /// </summary>
        Count
    }

    public enum EOpponentStanceType
    {
        Standing,
        Crouching,
        Jumping,
        /// <summary>
        /// Equals 3, the number of stances above it.
        /// </summary>
        Count
    }

    public enum ERecordingState
    {
        None,
        Recording,
        Playback
    }

    public enum ETrainingTimeScale
    {
        Scale_1,
        Scale_2,
        Scale_4
    }
}
