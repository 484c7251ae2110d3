/*
 * On-screen debug log that shows timed messages in a UI Text on the same GameObject. PrintMessage
 * appends a message and redraws the text; each FixedUpdate counts the messages down by the fixed
 * time step and removes expired ones, which also redraws. The text is rebuilt only when a message
 * is added or removed, not as time passes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EHDebugUI : MonoBehaviour
{
    private class MessageNode
    {
        public string Message;
        public float SecondsRemaining;
    }

    private Text DebugText;
    private List<MessageNode> MessageNodes = new List<MessageNode>();
    
    private static EHDebugUI instance;
    public static EHDebugUI Instance
    {
        get
        {
            if(instance)
                return instance;

            instance = FindObjectOfType<EHDebugUI>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        DebugText = GetComponent<Text>();
        // The list is still empty here, so this clears whatever the Text held at startup.
        UpdateDebugMessageText();
    }

	void FixedUpdate()
	{
        // Walks backwards so RemoveAt does not skip the element that shifts into the freed slot. A
        // message is dropped only once its time is below zero, so with the default of 0 seconds it
        // ticks to -fixedDeltaTime on the first step and is removed on the second.
        for (var i = MessageNodes.Count - 1; i >= 0; i--)
        {
            if(MessageNodes[i].SecondsRemaining < 0 )
                RemoveMessageAtIndex(i);
            else
                MessageNodes[i].SecondsRemaining -= Time.fixedDeltaTime;
        }
	}

	public void PrintMessage(string Message, float Seconds = 0f)
    {
        var debugMessage = new MessageNode()
        {
            Message = Message,
            SecondsRemaining = Seconds,
        };
        MessageNodes.Add(debugMessage);

        UpdateDebugMessageText();
    }

    private void UpdateDebugMessageText()
    {
        if (MessageNodes.Count <= 0)
        {
            DebugText.text = "";
            return;
        }
        
        string FullMessage = "";
        // Joins the messages with newlines; the last one is appended after the loop so the text
        // has no trailing newline.
        for (var i = 0; i < MessageNodes.Count - 1; i++)
        {
            FullMessage += MessageNodes[i].Message + "\n";
        }

        FullMessage += MessageNodes[MessageNodes.Count-1].Message;

        DebugText.text = FullMessage;
    }

    private void RemoveMessageAtIndex(int i)
    {
        MessageNodes.RemoveAt(i);
        UpdateDebugMessageText();
    }

	public void ToggleDebugSetting(string Setting)
    {
    }

	public bool GetIsDebugSettingOn(string Setting)
    {
        return false;
    }



    public void UpdateToggledDebugSettings()
    {
    }
}
