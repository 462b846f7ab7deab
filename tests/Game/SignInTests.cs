using Xunit;

namespace Tests.Game
{
    /// <summary>Signing in through the page's bound login method (PlayerSession against the account API stand-in).</summary>
    [Collection("Game")]
    public class SignInTests
    {
        private readonly GameFixture f;

        public SignInTests(GameFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            string error = (string)this.f.Call(GameFixture.OnLogin, GameFixture.Account, "not-the-password", false);
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
