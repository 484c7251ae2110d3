using UnityEngine;
using VeldeTra.ProjectHolo;
using VeldeTra.ProjectHolo.Collections;
using Xunit;

/** Rules the jobs rest on that need no scene: box overlap (hitboxes, colliders), combo scaling, the priority queue. */
public class RuleTests
{
    [Fact]
    public void RectsOverlapOnlyWhenTheyShareArea()
    {
        FRect2D Box = new FRect2D { RectPosition = new FVector2(0f, 0f), RectSize = new FVector2(2f, 2f) };
        FRect2D Overlapping = new FRect2D { RectPosition = new FVector2(1.5f, 0.5f), RectSize = new FVector2(2f, 2f) };
        FRect2D EdgeToEdge = new FRect2D { RectPosition = new FVector2(2f, 0f), RectSize = new FVector2(2f, 2f) };

        Assert.True(Box.IsOverlappingRect(Overlapping));
        Assert.True(Overlapping.IsOverlappingRect(Box));
        Assert.False(Box.IsOverlappingRect(EdgeToEdge));
    }

    [Fact]
    public void ComboDamageDecaysAfterThreeHitsAndStopsAtItsFloor()
    {
        EHComboManager Combo = ScriptableObject.CreateInstance<EHComboManager>();

        Assert.Equal(1f, Combo.GetComboDecay(3));
        Assert.Equal(0.85f, Combo.GetComboDecay(4), 4);
        Assert.Equal(0.85f * 0.85f, Combo.GetComboDecay(5), 4);
        Assert.Equal(0.2f, Combo.GetComboDecay(40), 4);
    }

    [Fact]
    public void PriorityQueuePopsInOrderPastItsStartSize()
    {
        int[] Values = { 5, 3, 8, 1, 9, 2, 7, 4, 6, 0, 11, 10 };
        EHPriorityQueue<int> Max = new EHPriorityQueue<int>();
        EHPriorityQueue<int> Min = new EHPriorityQueue<int>(true);
        foreach (int Value in Values)
        {
            Max.Push(Value);
            Min.Push(Value);
        }

        Assert.Equal(11, Max.Peek());
        for (int i = 0; i < Values.Length; i++)
        {
            Assert.Equal(11 - i, Max.Pop());
            Assert.Equal(i, Min.Pop());
        }
        Assert.True(Max.IsEmpty());
        Assert.True(Min.IsEmpty());
    }
}
