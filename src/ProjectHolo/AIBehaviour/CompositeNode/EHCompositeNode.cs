using UnityEngine;

namespace ProjectHolo.AIBehaviour.CompositeNode
{
public abstract class EHCompositeNode : EHAINode
{

}
}
