/*
 * Command list screen that shows one character's move list. The player scrolls it with vertical
 * input and cycles through the three entries of CharacterIdList. SetPlayerControllerNum picks the
 * starting character from that player's possessed character, falling back to the first entry.
 * SetupCharacterCommands fills the scroll view, reusing pooled EHCommandSegment rows before
 * instantiating new ones. Directional input is subscribed while the scene is shown and
 * unsubscribed when it is hidden, and Update turns the cached vertical direction into a continuous
 * scroll each frame.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EHCommandScene : EHBaseScene
{
    string[] CharacterIdList = new string[] { "gura", "ina", "kiara" };
    List<EHCommandSegment> CommandSegments = new List<EHCommandSegment>();

    /// <summary>
    /// Stays -1 until a character is chosen; if SetNextCharacter runs first, (-1 + 1) % 3 gives
    /// index 0.
    /// </summary>
    int CurrentIndex = -1;

    /// <summary>
    /// Last vertical input value; zero stops Update from scrolling.
    /// </summary>
    int CachedInputDirection;

    [SerializeField]
    EHUIInputKey InputKey;

    [SerializeField]
    ScrollRect CommandScroll;

    [SerializeField]
    Image CharacterPortrait;

    [FormerlySerializedAs("TitleText")]
    [SerializeField]
    EHLocalizedTextComponent TitleTextComponent;

    [SerializeField]
    EHCommandSegment SegmentPrefab;

    FText titleText = "Com_Tit";

    protected override void Start()
    {
        base.Start();

        CommandScroll.content.anchoredPosition = Vector2.zero;
    }

    private void Update()
    {
        if(CachedInputDirection == 0)
        {
            return;
        }

        // Example: direction 1, sensitivity 10 and 0.02 s per frame lower the content y by 0.2
        // each frame.
        CommandScroll.content.anchoredPosition = new Vector2(0.0f, CommandScroll.content.anchoredPosition.y - CachedInputDirection * CommandScroll.scrollSensitivity * Time.deltaTime);
    }

    public override void OnShowScene()
    {
        base.OnShowScene();
        EHUIController Player1UIController = AssociatedHUD.UIPlayerController;
        Player1UIController.OnDirectionalEvent += OnDirectionalEvent;

        // Resets the scroll position again one frame later, after this frame's updates have run.
        StartCoroutine(ShowAfterOneFrame());
    }

    public override void OnHideScene()
    {
        base.OnHideScene();
        EHUIController Player1UIController = AssociatedHUD.UIPlayerController;
        Player1UIController.OnDirectionalEvent -= OnDirectionalEvent;
    }

    public void OnDirectionalEvent(VeldeTra.ProjectHolo.FVector2Int Direction, int Index)
    {
        // Only the vertical component is kept, and the player Index is ignored.
        CachedInputDirection = Direction.Y;
    }

    public override void OnRebindButtonPressed(bool IsDown, int Index)
    {
        base.OnRebindButtonPressed(IsDown, Index);

        if(IsDown)
        {
            // Cycles only on press, not on release.
            SetNextCharacter();
        }
    }

    public void SetPlayerControllerNum(int PlayerIndex)
    {
        EHBaseController Controller = EHGameInstance.Instance.GameState.GetPlayerControllerByIndex(PlayerIndex);
        InputKey.SetControllerTypeByPlayerIndex(PlayerIndex);

        if(Controller != null)
        {
            string CharacterId = Controller.PossessedCharacter.GetCharacterId();
            for(int i = 0; i < CharacterIdList.Length; i++)
            {
                if(CharacterId == CharacterIdList[i])
                {
                    CurrentIndex =i;
                    SetupCharacterCommands(CharacterId);
                    return;
                }
            }

            // An unknown id falls through to the first character below.
            Debug.LogWarning("Could not find associated CharacterId: " + CharacterId);
        }

        // Also reached when no controller exists for that index.
        CurrentIndex = 0;
        SetupCharacterCommands(CharacterIdList[CurrentIndex]);
    }

    public override void OnBackButtonPressed(bool IsDown, int Index)
    {
        base.OnBackButtonPressed(IsDown, Index);

        PopMe();
    }

    void SetupCharacterCommands(string CharacterId)
    {
        // Reset so each newly shown list starts at the top.
        CommandScroll.content.anchoredPosition = Vector2.zero;

        EHCharacterData CharacterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CharacterId);

        CharacterPortrait.sprite = CharacterData.CharacterSelectImage;

        TitleTextComponent.SetTextWithParams(titleText, CharacterData.CharacterName);

        // Hiding every pooled row first means a character with fewer commands leaves no stale
        // rows; SetCommandSegment reactivates the rows in use.
        HideAllCommandSegments();

        for(int i = 0; i < CharacterData.CharacterCommandList.Count; i++)
        {
            SetCommandSegment(i, CharacterData.CharacterCommandList[i]);
        }
    }

    void SetCommandSegment(int Index, EHCharacterCommandData CommandData)
    {
        EHCommandSegment NewSegment;

        // The pool only grows. Switching from 10 commands to 6 keeps all 10 segments, with 4 of
        // them hidden.
        if(Index < CommandSegments.Count)
        {
            NewSegment = CommandSegments[Index];
        }
        else
        {
            NewSegment = Instantiate(SegmentPrefab, CommandScroll.content);
            CommandSegments.Add(NewSegment);
        }

        NewSegment.gameObject.SetActive(true);
        NewSegment.SetCommandData(CommandData);
    }

    void HideAllCommandSegments()
    {
        foreach(var Segment in CommandSegments)
        {
            Segment.gameObject.SetActive(false);
        }
    }

    void SetNextCharacter()
    {
        // Wraps around: index 2 goes back to 0.
        CurrentIndex = (CurrentIndex + 1) % CharacterIdList.Length;

        SetupCharacterCommands(CharacterIdList[CurrentIndex]);
    }

    IEnumerator ShowAfterOneFrame()
    {
        yield return null;
        CommandScroll.content.anchoredPosition = Vector2.zero;
    }
}
