/*
 * Base class for settings widgets. A subclass loads its stored value through
 * InitializeSettingsValue once Start runs, and writes it back through SaveValue. The title text
 * takes the disabled color.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public abstract class EHSelectableSettingsUI : EHSelectableUI
{
    [SerializeField]
    private TMP_Text TitleText = null;

    [SerializeField]
    private List<RuntimePlatform> ExcludePlatform;

    public abstract void SaveValue();

    public abstract void InitializeSettingsValue();

    protected virtual void Awake()
    {
        // Deactivating the object in Awake means Unity skips Start, so a widget on an excluded
        // platform never runs InitializeSettingsValue. The option subclass also checks IsDisabled
        // before it reads or saves.
        if (DisableOnPlatform())
        {
            this.gameObject.SetActive(false);
            IsDisabled = true;
        }
    }

    protected override void Start()
    {
        base.Start();
        InitializeSettingsValue();
    }

    private bool DisableOnPlatform()
    {
        foreach (RuntimePlatform Platform in ExcludePlatform)
        {
            if (Application.platform == Platform)
            {
                return true;
            }
        }

        return false;
    }

    public override void SetDisabled(bool IsDisabled)
    {
        base.SetDisabled(IsDisabled);

        Color DisabledTextColor = IsDisabled ? DisabledColor : Color.white;

        if (TitleText)
        {
            TitleText.color = DisabledTextColor;
        }
    }
}
