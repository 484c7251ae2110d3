/*
 * Scrolls a chat feed. Awake clones the Node template into a ring of ChatNodeCount rows. Whenever
 * a random wait runs out, the oldest row gets new content and the ring is re-stacked with that row
 * at the bottom.
 */
using UnityEngine;

public class EHChatDisplay : MonoBehaviour
{
    [SerializeField]
    private float MinTimeWait = 0.2f;
    [SerializeField]
    private float MaxTimeWait = 3.0f;

    [SerializeField]
    private float ChatSpacing = 0.3f;

    [SerializeField]
    private int ChatNodeCount = 6;

    [SerializeField]
    private EHChatDisplayNode Node;
    private EHChatDisplayNode[] Nodes;
    private float TimeToWait;
    private int CurrentIndex;


    private void Awake()
    {
        InitializeChat();
    }

    private void Update()
    {
        TimeToWait -= Time.deltaTime;
        if (TimeToWait < 0)
        {
            UpdateChat();
        }
    }

    private void InitializeChat()
    {
   
        Nodes = new EHChatDisplayNode[ChatNodeCount];
        Nodes[0] = Node;
      
        for (int NodeIndex = 1; NodeIndex < Nodes.Length; NodeIndex++)
        {
            Nodes[NodeIndex] = Instantiate(Node, transform);
        }

        foreach (EHChatDisplayNode NodeToSet in Nodes)
        {
            NodeToSet.GenerateRandomText();
        }

        UpdateChat();
    }

    private void UpdateChat()
    {
        Nodes[CurrentIndex].GenerateRandomText();

        CurrentIndex = (CurrentIndex + 1) % Nodes.Length;

        for (int Row = 0;  Row < Nodes.Length; Row++)
        {
            // With 6 nodes and CurrentIndex 2, rows 0 to 5 show nodes 2, 3, 4, 5, 0, 1, so node 1,
            // just refreshed, sits lowest at y = -5 * ChatSpacing.
            Nodes[(Row+CurrentIndex)% Nodes.Length].transform.localPosition = new Vector3(0, -Row * ChatSpacing, 0);
        }

        // Added rather than assigned, so a frame's overshoot past zero shortens the next wait.
        TimeToWait += Random.Range(MinTimeWait, MaxTimeWait);
    }

}
