/*
 * Parameter kinds and node results for AI behaviour code.
 */
namespace ProjectHolo.AIBehaviour
{
    public enum EAIParamType
    {
        Bool,
        Int,
        Float
    }

    public enum ENodeStatus
    {
        Failure,
        Success,
        Running
    }
}
