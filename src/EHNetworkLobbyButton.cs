/*
 * Subclass of EHButton that adds no members of its own.
 */
using UnityEngine;

public class EHNetworkLobbyButton : EHButton
{
}
