// Stand-in for Unity.Services.Authentication: AuthenticationService with anonymous sign-in.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();

        public bool IsSignedIn { get; private set; }

        public string PlayerId { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            if (PlayerId == null)
            {
                PlayerId = Guid.NewGuid().ToString("N");
            }

            IsSignedIn = true;
            return Task.CompletedTask;
        }

        public void SignOut()
        {
            IsSignedIn = false;
        }
    }
}
