using HeroesOfHat.Scenes;
using HeroesOfHat.Scenes.Menu;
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
            Assert.True(game.StepUntil(() => game.Scene<IntroMovieScene>() != null));
            Assert.True(game.StepUntil(() => game.Scene<LoadingScene>() == null && game.SceneManager.MainMenuScene != null));
            Assert.Null(game.Scene<IntroMovieScene>());
            Assert.NotNull(game.SceneManager.MenuBackgroundScene);
        }
    }
}
