/*
 * Runs the game shell, which switches through a static state between a scrolling title screen and
 * gameplay; pressing Enter on the title plays a select sound and starts gameplay. During gameplay,
 * releasing Escape toggles a static pause flag, and while unpaused each frame's update goes to a
 * GameState object that also draws the gameplay scene. A looping song starts as soon as content
 * loads. The pause overlay is drawn last, over whichever screen is showing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Chaos
{
    public enum States
    {
        TitleScreen,
        Game
    }

    public class MLPGame : Game
    {
        /// <summary>
        /// Public and static, so other classes can read or change which screen is active; it starts
        /// on the title.
        /// </summary>
        public static States state = States.TitleScreen;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        Texture2D TitleGraphic;
        Texture2D PressEnterGraphic;
        Texture2D CloudsGraphic;
        Texture2D PauseOverlayGraphic;
        Texture2D PauseButtonGraphic;
        GameState mainGame;
        SoundEffect selectSound;
        SoundEffect song;
        SoundEffectInstance songInstance;
        SoundEffectInstance selectInstance;


        /// <summary>
        /// Update adds 2 to this each title-screen frame and resets it to 0 once it passes 600, so
        /// it stays within 0 to 600.
        /// </summary>
        public int CloudsY = 0;

        bool playGame = false;
        public static bool Paused = false;
        /// <summary>
        /// Records that Escape was held, so pausing toggles once on release rather than on every
        /// frame the key is down.
        /// </summary>
        bool escapeWasDown = false;
        public MLPGame()
        {
            // Set template properties
            graphics = new GraphicsDeviceManager(this);
            // The 800x600 size matches the hard-coded rectangles used in Draw and the 600-pixel
            // death line in Player.
            graphics.PreferredBackBufferHeight = 600;
            graphics.PreferredBackBufferWidth = 800;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            // Only the object is built here; its content is loaded in LoadContent, once a
            // GraphicsDevice exists.
            mainGame = new GameState();
        }

        protected override void Initialize()
        {
            Window.Title = "Chaos game w/ twilight or something";
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Load sprites and what not
            TitleGraphic = Texture2D.FromFile(GraphicsDevice, "Content/Title.png");
            PressEnterGraphic = Texture2D.FromFile(GraphicsDevice, "Content/PressEnter.png");
            CloudsGraphic = Texture2D.FromFile(GraphicsDevice, "Content/Clouds.png");
            PauseButtonGraphic = Texture2D.FromFile(GraphicsDevice, "Content/PauseButton.png");
            PauseOverlayGraphic = Texture2D.FromFile(GraphicsDevice, "Content/PauseOverlay.png");
            // Load song and sounds

            selectSound = Content.Load<SoundEffect>("Sounds/Death");
            song = Content.Load<SoundEffect>("Sounds/MLGJ");
            
            // The song loops at 0.8 volume and starts at load time, so it already plays on the
            // title screen.
            songInstance = song.CreateInstance();
            songInstance.IsLooped = true;
            songInstance.Volume = 0.8f;
            songInstance.Play();

            // One stored instance is replayed for each select, rather than creating a new instance
            // per press.
            selectInstance = selectSound.CreateInstance();
            mainGame.LoadContent(GraphicsDevice, Content);
        }
        
        protected override void Update(GameTime gameTime)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            
            // Enter only counts on the title screen; nothing here ever sets the state back to
            // TitleScreen.
            if (keyboardState.IsKeyDown(Keys.Enter) && state == States.TitleScreen)
            {
                selectInstance.Play();
                state = States.Game;
            }

            if (state == States.TitleScreen)
            {
                CloudsY += 2;
                if (CloudsY > 600)
                    CloudsY = 0;
            }
            
            else if (state == States.Game)
            {
                // Holding Escape only sets the flag; the first frame the key is up flips Paused
                // once and clears the flag.
                if (keyboardState.IsKeyDown(Keys.Escape))
                    escapeWasDown = true;
                
                if (keyboardState.IsKeyUp(Keys.Escape) && escapeWasDown)
                {
                    escapeWasDown = false;
                    Paused = !Paused;
                }
                
                // While paused, gameplay updates are skipped, but Draw still renders the frozen
                // scene.
                if (!Paused)
                    mainGame.Update(gameTime);
            }
            base.Update(gameTime);
        }
        protected override void Draw(GameTime gameTime)
        {

            if (state == States.TitleScreen)
            {
                GraphicsDevice.Clear(Color.SkyBlue);
                spriteBatch.Begin();
                // Two cloud copies are stacked 600 pixels apart, so the screen stays covered as
                // the offset scrolls; at CloudsY 200 they sit at 200 and -400.
                spriteBatch.Draw(CloudsGraphic, new Rectangle(0, CloudsY, 800, 600), Color.White);
                spriteBatch.Draw(CloudsGraphic, new Rectangle(0, CloudsY - 600, 800, 600), Color.White);
                spriteBatch.Draw(TitleGraphic, new Rectangle(0, 0, 800, 600), Color.White);
                spriteBatch.End();
            }
            
            else if (state == States.Game)
            {
                GraphicsDevice.Clear(Color.LightGray);
                mainGame.Draw(gameTime, spriteBatch);
            }

            // The pause overlay and button go on top, in a batch of their own.
            if (Paused)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(PauseOverlayGraphic, new Rectangle(0, 0, 800, 600), Color.White);
                spriteBatch.Draw(PauseButtonGraphic, new Rectangle(10, 10, 100, 120), Color.White);
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }
    }
}
