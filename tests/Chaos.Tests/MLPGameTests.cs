/*
 * Tests MLPGame's window and sound setup, the title-screen cloud scroll, the start of play, and
 * pausing, all on the driver's single shared game. The window title is read back from the SDL2
 * library, using the game's native window handle.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Chaos.Tests
{
    public class MLPGameTests
    {
        // The title of the real window, as the window system shows it.
        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_GetWindowTitle(IntPtr window);

        [Fact]
        public void TitleScreenScrollsCloudsAndEnterStartsPlay()
        {
            // Passing play: false keeps the game on the title screen, so its start-up state can be
            // checked before Enter.
            GameDriver driver = new GameDriver(play: false);
            Assert.Equal("Chaos game w/ twilight or something", Marshal.PtrToStringUTF8(SDL_GetWindowTitle(driver.Game.Window.Handle)));
            Assert.Equal(800, driver.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(600, driver.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            SoundEffectInstance song = GameDriver.Field<SoundEffectInstance>(driver.Game, "songInstance");
            Assert.True(song.IsLooped);
            Assert.Equal(0.8f, song.Volume);
            Assert.Equal(States.TitleScreen, MLPGame.state);

            // Clouds move 2 per frame and wrap at the screen height: from 599, one frame lands on
            // 0, not 601.
            int cloudsY = driver.Game.CloudsY;
            driver.Frames(1);
            Assert.Equal(cloudsY + 2, driver.Game.CloudsY);
            driver.Game.CloudsY = 599;
            driver.Frames(1);
            Assert.Equal(0, driver.Game.CloudsY);

            // Enter switches the state to Game and builds five ground segments. The entering
            // runner then moves 6 px right per frame.
            driver.Frames(1, Keys.Enter);
            Assert.Equal(States.Game, MLPGame.state);
            Assert.Equal(5, driver.Ground.Count);
            int x = driver.X;
            driver.Frames(1);
            Assert.Equal(x + 6, driver.X);
        }

        [Fact]
        public void EscapeReleasePausesAndResumes()
        {
            GameDriver driver = new GameDriver();
            // Holding Escape does not pause; the pause happens on the frame after release.
            driver.Frames(3, Keys.Escape);
            Assert.False(MLPGame.Paused);
            driver.Frames(1);
            Assert.True(MLPGame.Paused);

            int score = GameState.score, y = driver.Y;
            float groundX = driver.Ground[0].position.X;
            // While paused, frames must leave score, runner height and ground position unchanged.
            driver.Frames(5);
            Assert.Equal(score, GameState.score);
            Assert.Equal(y, driver.Y);
            Assert.Equal(groundX, driver.Ground[0].position.X);

            // A second press and release resumes the game. The runner moves vertically again, and
            // the ground scrolls left.
            driver.Frames(2, Keys.Escape);
            driver.Frames(1);
            Assert.False(MLPGame.Paused);
            driver.Frames(5);
            Assert.NotEqual(y, driver.Y);
            Assert.True(driver.Ground[0].position.X < groundX);
        }
    }
}
