/*
 * Asset that references one controller per role, plus a per-character table of behaviour-tree AI
 * controllers with a default fallback.
 */
using System;
using VeldeTra.ProjectHolo.Network;
using VeldeTra.Training;
using UnityEngine;

[CreateAssetMenu(fileName = "ControllerCollection", menuName = "ScriptableObjects/ControllerCollection", order = 1)]
public class EHControllerCollection : ScriptableObject
{
    public EHPlayerController PlayerController;
    public EHPlayerControllerTraining PlayerControllerTraining;
    public EHTrainingController TrainingController;
    public EHUIController UIController;

    public EHBaseController DefaultController;
    public EHNetworkedController NetworkedController;

    [Serializable]
    private struct FAIController
    {
        public String CharacterId;
        public EHAIController2_0 Controller;
    }
    
    [SerializeField] private FAIController[] AIControllers;
    [SerializeField] private EHAIController2_0 DefaultAIController;

    public EHAIController2_0 GetAIControllerByCharacterID(string CharacterId)
    {
        // Linear search in which the first entry whose id matches wins; with no match the default
        // AI controller is returned.
        foreach (var AIController in AIControllers)
        {
            if (AIController.CharacterId == CharacterId)
            {
                return AIController.Controller;
            }
        }

        return DefaultAIController;
    }
    
    public EHAIController OldAIController;
}
