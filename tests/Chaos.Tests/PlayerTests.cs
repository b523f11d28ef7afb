/*
 * Tests the runner's landing, the world scrolling, jumps, and collisions with an apple or a bush.
 * Each test starts from a runner that has already landed, and objects are placed 60 px ahead of it
 * on the same row so that two frames reach them. Private lists, textures and messages are read or
 * filled through GameDriver.Field. JumpHeight measures the peak rise while Space is held every
 * frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Chaos.Tests
{
    public class PlayerTests
    {
        /// <summary>Starts a run and lets the runner enter, fall and land on the first segment.</summary>
        static GameDriver Landed()
        {
            GameDriver driver = new GameDriver();
            // Together with the driver's Enter frame, these 69 frames cover the entrance, the fall
            // and the landing.
            driver.Frames(69);
            return driver;
        }

        [Fact]
        public void RunnerLandsAndTheWorldScrollsBySpeed()
        {
            GameDriver driver = Landed();
            int x = driver.X, y = driver.Y;
            // The entrance stops within one 6-px step of 335.
            Assert.InRange(x, 335, 335 + 6);
            // Once landed, the runner stays put while the world moves past it.
            driver.Frames(1);
            Assert.Equal(x, driver.X);
            Assert.Equal(y, driver.Y);
            Assert.False(GameState.playerDead);

            driver.Frames(20);
            // Speed climbs to 7 within twenty more frames, and the height stays unchanged.
            Assert.Equal(7, driver.Player.speed);
            Assert.Equal(y, driver.Y);

            driver.Player.speed = 22;
            int score = GameState.score;
            float groundX = driver.Ground[0].position.X;
            driver.Frames(1);
            // The score grows by speed / 4 in integer division, so 22 gives 5. The ground moves
            // left by the full 22.
            Assert.Equal(score + 22 / 4, GameState.score);
            Assert.Equal(groundX - 22, driver.Ground[0].position.X);
        }

        /// <summary>Holds Space from the ground until the runner has been falling for 5 frames.</summary>
        static int JumpHeight(GameDriver driver)
        {
            int start = driver.Y, top = start, falling = 0;
            // The loop stops after five frames of descent, or at 100 frames if the runner never
            // comes down.
            for (int frame = 0; falling < 5 && frame < 100; frame++)
            {
                driver.Frames(1, Keys.Space);
                // Y grows downward, so a larger Y means falling, and top keeps the smallest Y
                // seen.
                if (driver.Y > top)
                    falling++;
                else
                    top = driver.Y;
            }
            return start - top;
        }

        [Fact]
        public void SpaceJumpsOnceFromTheGround()
        {
            GameDriver driver = Landed();
            int height = JumpHeight(driver);
            // The bounds allow for frame-step rounding around a single jump.
            Assert.InRange(height, 151, 162);
        }

        [Fact]
        public void BoughtHeightAndDoubleJumpRiseFurther()
        {
            GameDriver driver = Landed();
            GameState.jumpAdd = 30;
            GameState.doubleJump = true;
            int height = JumpHeight(driver);
            // The bound is two jumps of 181 px each, that is 151 plus the bought 30, with 24 px of
            // slack.
            Assert.InRange(height, 2 * 181, 2 * 181 + 24);
        }

        [Fact]
        public void AppleIsEatenForOneOfItsEffects()
        {
            GameDriver driver = Landed();
            Powerup apple = new Powerup();
            apple.texture = GameDriver.Field<Texture2D>(driver.Run, "appleTexture");
            apple.X = driver.X + 60;
            apple.Y = driver.Y;
            List<Powerup> apples = GameDriver.Field<List<Powerup>>(driver.Run, "powerupObjects");
            apples.Add(apple);
            // Speed and score are sampled before the apple is reached, to measure its effect.
            int speed = driver.Player.speed, score = GameState.score;

            driver.Frames(2);
            Assert.DoesNotContain(apple, apples);
            string message = GameDriver.Field<string>(driver.Player, "powerupMessage");
            int speedChange = driver.Player.speed - speed;
            if (message == "SPEED UP!")
                Assert.InRange(speedChange, 1, 2);
            else if (message == "SLOW DOWN!")
                Assert.InRange(speedChange, -2, -1);
            else
            {
                Assert.Equal("SCORE BOOST!", message);
                // A score boost adds 1000 plus two frames of normal scoring. For example, at speed
                // 7 that is 1000 + 2 * 1 = 1002.
                Assert.Equal(score + 1000 + 2 * (speed / 4), GameState.score);
            }
            Assert.True(GameDriver.Field<bool>(driver.Player, "displayPowerupMessage"));
        }

        [Fact]
        public void BushCostsTwoSpeedOnlyAboveThree()
        {
            GameDriver driver = Landed();
            List<Bush> bushes = GameDriver.Field<List<Bush>>(driver.Run, "bushObjects");
            Texture2D texture = GameDriver.Field<Texture2D>(driver.Run, "bushTexture");
            Bush bush = new Bush { texture = texture, X = driver.X + 60, Y = driver.Y };
            bushes.Add(bush);
            driver.Frames(2);
            Assert.DoesNotContain(bush, bushes);
            // The bush is removed on contact, and speed is expected to be 4 afterwards.
            Assert.Equal(4, driver.Player.speed);

            // At speed 3 the bush is still removed, but speed is not lowered.
            driver.Player.speed = 3;
            bushes.Add(new Bush { texture = texture, X = driver.X + 60, Y = driver.Y });
            driver.Frames(2);
            Assert.Empty(bushes);
            Assert.Equal(3, driver.Player.speed);
        }
    }
}
