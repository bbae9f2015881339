/*
 * Checks, through the shared game fixture, that the intro was shown and then led into the main
 * menu.
 */
using Xunit;

namespace HeroesOfHat.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheIntroPlaysOutIntoTheMainMenu()
        {
            Assert.True(game.IntroShown);
            Assert.True(game.MainMenuAfterIntro);
        }
    }
}
