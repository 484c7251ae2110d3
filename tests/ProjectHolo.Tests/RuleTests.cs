using UnityEngine;
using VeldeTra.ProjectHolo;
using Xunit;

/** Rules the jobs rest on that need no scene: box overlap (hitboxes, colliders), combo scaling. */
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
}
