/*
 * Checks rules that need no scene: whether two boxes overlap, the damage factor a combo applies
 * per hit, and the AI's selector, inverter, blackboard and bool condition. Each test builds its
 * objects directly and asserts only on what they return. The combo manager is made with
 * ScriptableObject.CreateInstance, which that generic method only accepts for ScriptableObject
 * types.
 */
using ProjectHolo.AIBehaviour;
using ProjectHolo.AIBehaviour.CompositeNode;
using ProjectHolo.AIBehaviour.DecoratorNode;
using ProjectHolo.AIBehaviour.LeafNode;
using UnityEngine;
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.AI;
using Xunit;

/** Rules the jobs rest on that need no scene: box overlap (hitboxes, colliders), combo scaling; and the computer's behaviour
 * tree, blackboard and state machine conditions, which no scene holds yet. */
public class RuleTests
{
    [Fact]
    public void RectsOverlapOnlyWhenTheyShareArea()
    {
        // Whether the position marks a corner or a centre, Overlapping shares a 0.5 by 1.5 area
        // with Box, while EdgeToEdge only touches Box along one vertical edge and shares no area,
        // so touching must not count as overlap.
        FRect2D Box = new FRect2D { RectPosition = new FVector2(0f, 0f), RectSize = new FVector2(2f, 2f) };
        FRect2D Overlapping = new FRect2D { RectPosition = new FVector2(1.5f, 0.5f), RectSize = new FVector2(2f, 2f) };
        FRect2D EdgeToEdge = new FRect2D { RectPosition = new FVector2(2f, 0f), RectSize = new FVector2(2f, 2f) };

        Assert.True(Box.IsOverlappingRect(Overlapping));
        // Asked from both sides: the answer must not depend on which box makes the call.
        Assert.True(Overlapping.IsOverlappingRect(Box));
        Assert.False(Box.IsOverlappingRect(EdgeToEdge));
    }

    [Fact]
    public void ComboDamageDecaysAfterThreeHitsAndStopsAtItsFloor()
    {
        EHComboManager Combo = ScriptableObject.CreateInstance<EHComboManager>();

        // The expected values give a factor of 1 up to hit 3 and one more 0.85 for each hit after
        // it. At hit 40 that would be 0.85^37, about 0.0025, so the 0.2 expected there is a floor
        // the decay stops at.
        Assert.Equal(1f, Combo.GetComboDecay(3));
        Assert.Equal(0.85f, Combo.GetComboDecay(4), 4);
        Assert.Equal(0.85f * 0.85f, Combo.GetComboDecay(5), 4);
        Assert.Equal(0.2f, Combo.GetComboDecay(40), 4);
    }

    [Fact]
    public void ASelectorTriesItsChildrenInTurnAnInverterInvertsItsChildAndABlackboardVariableCanBeCleared()
    {
        // Constant lambdas give each conditional node a fixed outcome, so only the composite's own
        // logic is under test.
        EHConditionalNode Fails = new EHConditionalNode { ConditionalEvent = () => false };
        EHConditionalNode Succeeds = new EHConditionalNode { ConditionalEvent = () => true };
        EHSelectorNode Selector = new EHSelectorNode();
        Selector.Children.Add(Fails);
        Selector.Children.Add(Succeeds);
        Selector.OnBeginNodeProcess(new EHBlackboard());
        // The first call handles the failing child and reports Running rather than Failure,
        // because a sibling is still left; the second call reaches the succeeding child and the
        // selector succeeds.
        Assert.Equal(ENodeStatus.Running, Selector.ProcessNode());
        Assert.Equal(ENodeStatus.Success, Selector.ProcessNode());

        // Each pair holds a child and the status its inverter must return; a fresh inverter and
        // blackboard are built on each pass, so no state carries over.
        foreach ((EHConditionalNode Child, ENodeStatus Inverted) in new[] { (Succeeds, ENodeStatus.Failure), (Fails, ENodeStatus.Success) })
        {
            HEInverterNode Inverter = new HEInverterNode();
            Inverter.AddChild(Child);
            Inverter.OnBeginNodeProcess(new EHBlackboard());
            Assert.Equal(Inverted, Inverter.ProcessNode());
        }

        EHBlackboard Board = new EHBlackboard();
        FBlackboardKey Target = new FBlackboardKey("Target");
        Board.SetVariable(Target, "Kiara");
        // The type argument is written out because a bare null gives nothing to infer it from.
        Board.SetVariable<string>(Target, null);
        // Setting null keeps the key: TryGetVariable still reports it as found, with a null value.
        Assert.True(Board.TryGetVariable(Target, out string Cleared));
        Assert.Null(Cleared);
    }

    [Fact]
    public void ABoolConditionHoldsForEqualOrNotEqualAsItSays()
    {
        EHBoolProperty InAir = new EHBoolProperty("IsInAir");
        // The bool property is set and compared through floats, with 0 standing for false and 1
        // for true.
        InAir.SetValue(0f);
        Assert.True(InAir.CompareValue(VeldeTra.ProjectHolo.AI.EConditionType.NotEqual, 1f));
        Assert.False(InAir.CompareValue(VeldeTra.ProjectHolo.AI.EConditionType.Equal, 1f));
        InAir.SetValue(1f);
        Assert.False(InAir.CompareValue(VeldeTra.ProjectHolo.AI.EConditionType.NotEqual, 1f));
        Assert.True(InAir.CompareValue(VeldeTra.ProjectHolo.AI.EConditionType.Equal, 1f));
    }
}
