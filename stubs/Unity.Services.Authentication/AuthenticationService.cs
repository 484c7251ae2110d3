// Stand-in for Unity.Services.Authentication: AuthenticationService with anonymous sign-in.
// Each process is its own player, with an id that stays the same across sign-out and sign-in. Signing in answers on the
// next frame.
using System;
using System.Threading.Tasks;
using Unity.Services.Core;

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();

        public bool IsSignedIn { get; private set; }

        public string PlayerId { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            return ServiceCalls.Run(() =>
            {
                if (UnityServices.State != ServicesInitializationState.Initialized)
                {
                    throw new InvalidOperationException("Unity Services are not initialized: call UnityServices.InitializeAsync first");
                }

                if (PlayerId == null)
                {
                    PlayerId = Guid.NewGuid().ToString("N");
                }

                IsSignedIn = true;
            });
        }

        public void SignOut()
        {
            IsSignedIn = false;
        }

        // The signed-in player, for the Lobby stand-in.
        internal string RequirePlayerId()
        {
            if (!IsSignedIn)
            {
                throw new InvalidOperationException("The player is not signed in");
            }

            return PlayerId;
        }
    }
}
