/*
 * Integer slider that shows its value as an Image fill amount and reports each set through a
 * UnityEvent. The live value is kept in a SliderStateHolder, so save and load can hand the holder
 * out and swap a restored one in. The serialized field only seeds that holder in Awake and
 * previews the value in the editor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;

internal class SliderStateHolder : EHStateHolder
{
    public int Value = 0;
}

public class EHSlider : MonoBehaviour, ISerializable
{
    public UnityEvent<int> OnValueChanged;

    [SerializeField] int MinValue;
    [SerializeField] int MaxValue = 1000;
    [SerializeField] Image FillImage;

    [FormerlySerializedAs("Value")]
    [SerializeField] int value = 0;
    /// <summary>
    /// Every runtime read and write goes through the holder, so replacing the holder also replaces
    /// the value.
    /// </summary>
    int r_Value
    {
        get => sliderStateHolder.Value;
        set => sliderStateHolder.Value = value;
    }

    SliderStateHolder sliderStateHolder = new SliderStateHolder();

    void Awake()
    {
        r_Value = value;
    }

    void Start()
    {
        // Listeners added during any Awake receive this first OnValueChanged, and the fill is
        // drawn from the seeded value.
        SetValue(r_Value);
    }

    void OnValidate()
    {
        if (FillImage == null)
        {
            return;
        }

        // In edit mode, changing value in the inspector redraws the fill immediately.
        if (!Application.isPlaying)
        {
            SetValue(value);
        }
    }

    public void SetMaxValue(int MaxValue)
    {
        this.MaxValue = MaxValue;
        SetValue(r_Value);
    }

    public void SetMinValue(int MinValue)
    {
        this.MinValue = MinValue;
        SetValue(r_Value);
    }

    public void SetValue(int Value)
    {
        // With Min 0 and Max 1000, a value of 250 fills 0.25, while 1500 clamps to 1000 and fills
        // 1.
        r_Value = Mathf.Clamp(Value, MinValue, MaxValue);

        float currAlpha = ((float)(r_Value - MinValue) / (MaxValue - MinValue));

        FillImage.fillAmount = currAlpha;

        // Fires on every call, even when the value is unchanged, such as after SetMinValue or
        // SetMaxValue.
        OnValueChanged?.Invoke(r_Value);
    }

    public int GetValue() { return r_Value; }

    public void SetFillImage(Sprite FillImageSprite)
    {
        FillImage.sprite = FillImageSprite;
    }

    public void SetSliderColor(Color Col)
    {
        FillImage.color = Col;
    }

    /** ISerializable */
    public EHStateHolder SaveStateHolder()
    {
        // Returns the live holder, so later changes to the slider show up in it.
        return sliderStateHolder;
    }

    public void LoadStateHolder(EHStateHolder ReloadState)
    {
        // Expects a SliderStateHolder. The loaded holder becomes the live one and its value is
        // applied and reported immediately.
        sliderStateHolder = ReloadState as SliderStateHolder;
        SetValue(sliderStateHolder.Value);
    }
}
