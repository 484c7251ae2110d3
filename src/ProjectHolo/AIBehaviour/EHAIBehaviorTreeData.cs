/*
 * Serializable records describing a tree node by id, type, a string array of children and named
 * float parameters.
 */
using System;

namespace ProjectHolo.AIBehaviour
{
[Serializable]
public class EHAIParams
{
    public string ParaType;
    public float Value;
}

[Serializable]

public class EHAIBehaviorTreeData
{
    public string NodeId;
    public string NodeType;
    public string[] Children;
    public EHAIParams[] Params;
}
}
