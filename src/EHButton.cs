using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

//if this button has a new meaning we should create an inherited button class instead of doing a lot of if checks
public class EHButton : EHSelectableUI
{
    /// <summary>
    /// A selected button visually looks different so we need to know if it is currently selected. 
    /// </summary>
    public bool IsSelected { get; private set; }

    [Tooltip("Events that will be invoked after clicking the button")]
    public UnityEvent OnButtonPressedEvent;

    //this two functions are for visuals not game logic, anything to not cause havoc on the frame per seconds. 
    public UnityEvent OnButtonSelected;
    public UnityEvent OnButtonDeselected;

    [Header("Button Visuals")] public Color DefaultColor = Color.white;
    public Color SelectedColor = Color.white;
    public Color PressedColor = Color.gray;

    [SerializeField] protected Image UI_ButtonImage;
    [SerializeField] protected Image UI_ButtonFrame;
    [SerializeField] protected EHLocalizedTextComponent UI_ButtonText;
    [SerializeField] private Sprite SelectedFrame;
    [SerializeField] private Sprite DeselectedFrame;

    protected override void OnValidate()
    {
        if (UI_ButtonImage)
        {
            UI_ButtonImage.color = DefaultColor;
        }

        base.OnValidate();
    }

    public void SetButtonText(FText ButtonText)
    {
        if (UI_ButtonText)
        {
            UI_ButtonText.SetText(ButtonText);
        }
    }

    public FText GetButtonText()
    {
        return UI_ButtonText.GetText();
    }

    public override void OnSelected()
    {
        if (UI_ButtonImage)
        {
            StartCoroutine(EnableHighLightAfterOneFrame());
        }

        if (UI_ButtonFrame && SelectedFrame)
        {
            UI_ButtonFrame.sprite = SelectedFrame;
        }

        if (IsSelected)
        {
            return;
        }

        IsSelected = true;
        OnButtonSelected?.Invoke();
    }

    public override void OnDeselected()
    {
        if (UI_ButtonImage)
        {
            UI_ButtonImage.color = DefaultColor;
        }

        if (UI_ButtonFrame && DeselectedFrame)
        {
            UI_ButtonFrame.sprite = DeselectedFrame;
        }

        if (!IsSelected)
        {
            return;
        }

        IsSelected = false;
        OnButtonDeselected?.Invoke();
    }

    public override void OnPressed()
    {
        OnButtonPressedEvent?.Invoke();

        EHGameInstance.Instance.GameHUD.PlayAudio(EHBaseHUD.EAudioType.Submit);
    }

    public override void SetDisabled(bool IsDisabled)
    {
        base.SetDisabled(IsDisabled);

        if (UI_ButtonImage)
        {
            UI_ButtonImage.color = IsDisabled ? DisabledColor : DefaultColor;
        }
    }

    private IEnumerator EnableHighLightAfterOneFrame()
    {
        yield return null;
        if (IsSelected)
        {
            UI_ButtonImage.color = SelectedColor;
        }
    }
}
