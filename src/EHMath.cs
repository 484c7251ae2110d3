/*
 * Mod keeps results in [0, m) for positive m: Mod(-1, 5) = 4.
 */
using UnityEngine;

public class EHMath
{
   public static int Mod(int x, int m) {
      return (x%m + m)%m;
   }
}
