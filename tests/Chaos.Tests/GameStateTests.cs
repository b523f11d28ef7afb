/*
 * Tests GameState's end-of-run rules by driving the real game through GameDriver. Falling off the
 * screen turns score into coins once. Enter restarts only after death, keeping coins and upgrades.
 * Keys 1 and 2 buy upgrades only on the death screen, once per press. Score, coins and upgrades
 * are static, so each test relies on a new GameDriver resetting them and on tests never running in
 * parallel.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Chaos.Tests
{
    public class GameStateTests
    {
        [Fact]
        public void FallingOffTheScreenEndsTheRunForCoins()
        {
            GameDriver driver = new GameDriver();
            GameState.score = 2300;
            GameState.coins = 5;
            driver.Die();
            Assert.True(GameState.playerDead);
            Assert.True(driver.Y > 600);
            // The expected coins come from the score read after death, using integer division. For
            // example, a score of 2300 gives 5 + 2300 / 750 = 5 + 3 = 8.
            Assert.Equal(5 + GameState.score / 750, GameState.coins);
            int score = GameState.score;
            // Two more frames after death must change neither score nor coins, so the coins are
            // paid once rather than every frame.
            driver.Frames(2);
            Assert.Equal(score, GameState.score);
            Assert.Equal(5 + score / 750, GameState.coins);
        }

        [Fact]
        public void EnterRestartsOnlyAfterDeathKeepingCoinsAndUpgrades()
        {
            GameDriver driver = new GameDriver();
            // Holding Enter during play must not restart the run; the score keeps rising instead.
            driver.Frames(5, Keys.Enter);
            Assert.True(GameState.score > 0);
            Player runner = driver.Player;
            driver.Die();
            // These are set after death, so the restart has to carry them over rather than reset
            // them.
            GameState.coins = 7;
            GameState.doubleJump = true;
            GameState.jumpAdd = 30;

            driver.Frames(1, Keys.Enter);
            Assert.False(GameState.playerDead);
            Assert.Equal(0, GameState.score);
            Assert.NotSame(runner, driver.Player);
            Assert.Equal(5, driver.Ground.Count);
            Assert.Equal(7, GameState.coins);
            Assert.True(GameState.doubleJump);
            Assert.Equal(30, GameState.jumpAdd);
        }

        [Fact]
        public void UpgradesAreBoughtOncePerPressOnTheDeathScreen()
        {
            GameDriver driver = new GameDriver();
            GameState.coins = 25;
            // Before death, neither key spends coins or grants double jump.
            driver.Frames(3, Keys.D1);
            driver.Frames(3, Keys.D2);
            Assert.Equal(25, GameState.coins);
            Assert.False(GameState.doubleJump);

            driver.Die();
            GameState.coins = 45;
            // Key 1, held for three frames, costs 10 only once: 45 becomes 35.
            driver.Frames(3, Keys.D1);
            Assert.Equal(35, GameState.coins);
            Assert.True(GameState.doubleJump);
            // A frame with no keys releases 1, so the next press is new. It buys nothing, because
            // double jump is already owned.
            driver.Frames(1);
            driver.Frames(3, Keys.D1);
            Assert.Equal(35, GameState.coins);
            driver.Frames(3, Keys.D2);
            Assert.Equal(25, GameState.coins);
            Assert.Equal(30, GameState.jumpAdd);

            // Each row: coins before a press of 2, then the coins and jump height after it.
            int[,] presses = { { 25, 15, 60 }, { 15, 15, 60 }, { 50, 30, 90 }, { 30, 0, 120 } };
            // Traced costs for key 2: 10 at jumpAdd 30, 20 at 60 and 90, and 30 at 90. With 15
            // coins at 60, nothing is bought.
            for (int i = 0; i < presses.GetLength(0); i++)
            {
                GameState.coins = presses[i, 0];
                // This empty frame releases 2 so that each row counts as a fresh press.
                driver.Frames(1);
                driver.Frames(1, Keys.D2);
                Assert.Equal(presses[i, 1], GameState.coins);
                Assert.Equal(presses[i, 2], GameState.jumpAdd);
            }
        }
    }
}
