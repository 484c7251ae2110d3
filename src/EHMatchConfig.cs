/*
 * Serializable match setup: game mode type, world id, a round count, per-player slots and a random
 * seed.
 */
using System;

[Serializable]
public class EHMatchConfig
{
    public EGameModeType GameModeType = EGameModeType.Local;
    public string WorldId;
    public int WinRounds;
    /// <summary>
    /// Two slots by default. EHLocalGameMode skips slots without a CharacterController but still
    /// gives each one a spawn point.
    /// </summary>
    public FPlayerMatchConfig[] PlayerConfigs = new FPlayerMatchConfig[2];
    public int MatchRandomSeed = 0;
}

[Serializable]
public struct FPlayerMatchConfig
{
    public EHBaseController CharacterController;
    public byte PlayerId;
    public string CharacterId;
    public byte ColorPalette; 

    public override string ToString()
    {
        return string.Format(
            "PlayerId: {0} Character Id: {1} Color Palette: {2} CharacterController: {3}",
            PlayerId, CharacterId, ColorPalette, CharacterController.ToString());
    }
}
