/*
 * Editor-only cheat toggles that gameplay code reads through static accessors; outside the editor
 * the component removes itself in Awake. When displayPositions is on, it logs each player
 * controller's possessed character position to the debug UI on every physics step.
 */
using UnityEngine;

public class EHCheatComponent : MonoBehaviour
{
    private static EHCheatComponent instance;
	private static EHCheatComponent Instance 
    {
        get
        {
            if(instance)
                return instance;

            instance = FindObjectOfType<EHCheatComponent>();
            return instance;
        }
    }


    [SerializeField, Tooltip("Skips the intro sequence to test out in game mechanics faster")]
    private bool skipMatchIntro = false;
    /// <summary>
    /// Reads the field, not the Instance property, so it stays false when no component has run
    /// Awake in the editor.
    /// </summary>
    public static bool SkipMatchIntro => instance && instance.skipMatchIntro;


    [SerializeField]
    private bool displayPositions;


    /*
    / Monobehavior
    */
	void Awake()
	{
		if(!Application.isEditor)
		{
			Destroy(this);
			return;
		}

		instance = this;
	}

    void Update()
    {
    }

    void FixedUpdate()
    {   
        if (!displayPositions)
            return;

        foreach (var controller in EHGameInstance.Instance.GameState.PlayerControllers)
        {
            EHDebugUI.Instance.PrintMessage(controller.PossessedCharacter.r_Position.ToString());
        }
    }
}
