/** Shared helpers. Only imported with `using static` (EHAnimator.cs); it holds no members yet */
public static class EHUtilities
{
}
