/*
 * Wraps Unity Gaming Services sign-in. Login initializes the services if needed and signs in
 * anonymously, caching the player id. Logout signs out and destroys the NetworkManager singleton's
 * GameObject. IsSignedIn checks initialization first, so the authentication instance is only read
 * once the services are initialized.
 */
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using UnityEngine;

public static class EHAuthenticationService
{
    public static string PlayerId { get; private set; }

    public static async Task Login()
    {
        if (UnityServices.State == ServicesInitializationState.Uninitialized)
        {
            await UnityServices.InitializeAsync(new InitializationOptions());
        }

        if (!AuthenticationService.Instance.IsSignedIn)
        {
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
            // PlayerId changes only when a new sign-in happens here; if a session is already
            // signed in, it keeps its earlier value.
            PlayerId = AuthenticationService.Instance.PlayerId;
        }
    }

    public static void Logout()
    {
        if (IsSignedIn())
        {
            AuthenticationService.Instance.SignOut();
        }

        if (NetworkManager.Singleton)
        {
            UnityEngine.Object.Destroy(NetworkManager.Singleton.gameObject);
        }
    }

    public static bool IsSignedIn()
    {
        return UnityServices.State == ServicesInitializationState.Initialized && AuthenticationService.Instance.IsSignedIn;
    }
}
