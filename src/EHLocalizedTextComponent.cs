/*
 * Keeps a TMP text showing a localized FText, optionally formatted with parameters, and redraws it
 * when the language changes. SetText and SetTextWithParams store the FText and its arguments so
 * OnLanguageUpdatedEvent can rebuild the string. Awake applies whatever was stored, including
 * values set before it ran, and subscribes to the localized manager; OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.Serialization;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class EHLocalizedTextComponent : MonoBehaviour
{
    [SerializeField]
    FText DefaultText;

    // Used when we have string parameters
    object[] args;

    // Cached Components
    public TMP_Text TextComponent
    {
        get; private set;
    }

    /////////////////////////////////////
    // ~ MonoBehavior

    void Awake()
    {
        TextComponent = GetComponent<TMP_Text>();
        // Calls made before Awake only stored their values because TextComponent was still null;
        // this applies them.
        if (args != null)
        {
            SetTextWithParams(DefaultText, args);
        }
        else
        {
            SetText(DefaultText);
        }

        EHLocalizedManager LocalizedManager = EHGameInstance.Instance.GetLocalizedManager();
        LocalizedManager.OnLanguageUpdated += OnLanguageUpdatedEvent;
    }

    private void OnDestroy()
    {
        // Gameinstance is destroyed first so no need to unbind everything.
        if (!EHGameInstance.Instance)
        {
            return;
        }

        EHLocalizedManager LocalizedManager = EHGameInstance.Instance.GetLocalizedManager();
        LocalizedManager.OnLanguageUpdated -= OnLanguageUpdatedEvent;
    }

    /////////////////////////////////////

    public void SetText(FText TextId)
    {
        // Invalid ids are ignored, leaving the current text and arguments in place.
        if (!TextId.IsValid())
        {
            return;
        }

        DefaultText = TextId;
        // Clearing the arguments makes a later language change take the plain SetText path.
        args = null;

        if (TextComponent)
        {
            TextComponent.text = TextId.ToString();
        }
    }

    public void SetTextColor(Color Col)
    {
        if(TextComponent)
        {
            TextComponent.color = Col;
        }
    }

    public FText GetText()
    {
        return DefaultText;
    }

    public void SetTextWithParams(FText Text, params object[] args)
    {
        // Unlike SetText there is no validity check; the arguments fill the {0}, {1} and later
        // placeholders of the localized format in order.
        this.args = args;
        DefaultText = Text;
        if (TextComponent)
        {
            TextComponent.text = string.Format(Text.ToString(), args);
        }
    }

    /////////////////////////////////////
    // Events

    void OnLanguageUpdatedEvent()
    {
        // The stored arguments decide which setter rebuilds the text in the new language.
        if (args == null)
        {
            SetText(DefaultText);
            return;
        }

        SetTextWithParams(DefaultText, args);
    }
}
