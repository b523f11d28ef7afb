/*
 * Runs an endless side-scroller in which the world scrolls left past the Player: ground segments,
 * apples, bushes and clouds are kept in lists, and Update shifts them by player.speed each frame.
 * LoadContent must run before Update or Draw, since it loads the textures, sound and font they use
 * and builds the first five ground segments. Removals and additions found while looping are queued
 * in the Del and New lists and applied after the loops. Static fields carry death, score, coins
 * and upgrades, and the static RemovePowerup and RemoveBush let code without an instance queue
 * removals. While the player is dead, Update handles restart and upgrade purchases, and Draw shows
 * the death screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using C3.XNA;

namespace Chaos
{
    public class GameState
    {
        /// <summary>
        /// Static, so every GameState shares it. While true, scoring, player updates and player
        /// drawing stop, but the world keeps scrolling.
        /// </summary>
        public static bool playerDead = false;

        /// <summary>
        /// Distance in meters. It grows by player.speed / 4 each living frame with integer
        /// division, so a speed below 4 adds nothing.
        /// </summary>
        public static int score = 0;
        /// <summary>
        /// Update only subtracts from it, and unlike score, a restart leaves it unchanged.
        /// </summary>
        public static int coins = 0;

        //Upgrades
        public static bool doubleJump = false;
        /// <summary>
        /// Extra jump height bought with key 2. It rises by 30 per purchase and also sets the next
        /// purchase price.
        /// </summary>
        public static int jumpAdd = 0;

        private Player player;
        private List<Ground> groundObjects;
        /// <summary>
        /// Segments to drop and to add, collected in the scroll loop and applied after it, because
        /// groundObjects cannot change inside its own foreach.
        /// </summary>
        private List<Ground> groundObjectsDel;
        private List<Ground> groundObjectsNew;
        private List<Cloud> cloudObjects;
        private List<Powerup> powerupObjects;
        private List<Bush> bushObjects;
        /// <summary>
        /// Static removal queues, filled by Update and by RemovePowerup and RemoveBush, and applied
        /// after the scroll loops.
        /// </summary>
        public static List<Powerup> powerupObjectsDel;
        public static List<Bush> bushObjectsDel;
        private Texture2D groundTexture;

        //Clouds
        private Texture2D cloud1;
        private Texture2D cloud2;
        private Texture2D cloud3;
        private Texture2D cloud4;

        private Texture2D appleTexture;

        private Texture2D playerTexture;
        private Texture2D bushTexture;

        private SpriteFont font;
        private GraphicsDevice gd;
        private ContentManager cm;

        private SoundEffect purchaseSound;

        /// <summary>
        /// Angle for the spinning sprite on the death screen. It drops by 0.05 on every Update,
        /// whether the player is dead or alive.
        /// </summary>
        private float rotation = 0f;
        /// <summary>
        /// Previous frame's keys, compared with the current ones so that a purchase fires only on
        /// the frame a key goes down.
        /// </summary>
        private KeyboardState lastKeyboardState;

        /// <summary>
        /// Only allocates the player and the lists. No texture exists until LoadContent runs.
        /// </summary>
        public GameState()
        {
            player = new Player();
            groundObjects = new List<Ground>();
            groundObjectsDel = new List<Ground>();
            groundObjectsNew = new List<Ground>();
            powerupObjects = new List<Powerup>();
            powerupObjectsDel = new List<Powerup>();
            bushObjects = new List<Bush>();
            bushObjectsDel = new List<Bush>();
            cloudObjects = new List<Cloud>();
        }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager Content)
        {
            gd = graphicsDevice;
            cm = Content;

            // Textures are read straight from PNG files on disk, while the sound and font go
            // through the ContentManager.
            groundTexture = Texture2D.FromFile(graphicsDevice, "Content/Grass.png");
            cloud1 = Texture2D.FromFile(graphicsDevice, "Content/Clouds/Cloud1.png");
            cloud2 = Texture2D.FromFile(graphicsDevice, "Content/Clouds/Cloud2.png");
            cloud3 = Texture2D.FromFile(graphicsDevice, "Content/Clouds/Cloud3.png");
            cloud4 = Texture2D.FromFile(graphicsDevice, "Content/Clouds/Cloud4.png");
            bushTexture = Texture2D.FromFile(graphicsDevice, "Content/Bush.png");
            playerTexture = Texture2D.FromFile(graphicsDevice, "Content/TwilightSprite.png");
            appleTexture = Texture2D.FromFile(graphicsDevice, "Content/Apple.png");

            purchaseSound = Content.Load<SoundEffect>("Sounds/Coin");

            font = Content.Load<SpriteFont>("Arial");

            //Load in default level
            Random random = new Random();
            // Builds five segments, each 1000 wide with a 200 gap, so i = 2 starts at x 2400. Tops
            // fall at y 400 to 599, since Next(100, 300) gives 100 to 299.
            for (int i = 0; i < 5; i++)
            {
                Ground ground = new Ground(groundTexture, new Vector2(1000 * i + 200 * i, 300 + random.Next(100, 300)));
                ground.width = 1000;
                groundObjects.Add(ground);
            }

            //Load in clouds
            for (int i = 0; i < 5; i++)
            {
                // Clouds start at x 800 to 999 and y 10. Type 1 to 4 picks the texture in Draw,
                // and Speed 2 to 4 is the pixels moved per Update.
                Cloud cloud = new Cloud(800 + random.Next(0, 200), 10);
                cloud.Type = random.Next(1, 5);
                cloud.Speed = random.Next(2, 5);
                cloudObjects.Add(cloud);
            }

            player.LoadContent(graphicsDevice, Content);
        }

        /// <summary>
        /// Queues rather than removes, so the live list is never changed during a foreach; the
        /// removal loop in Update applies the queue.
        /// </summary>
        public static void RemovePowerup(Powerup p)
        {
            powerupObjectsDel.Add(p);
        }
        public static void RemoveBush(Bush b)
        {
            bushObjectsDel.Add(b);
        }

        public void Update(GameTime gameTime)
        {
            if (!playerDead)
                score += player.speed/4;

            //Check for reset
            KeyboardState keyboardState = Keyboard.GetState();
            // Restart rebuilds the player and the same five-segment opening layout, clears bushes
            // and powerups, and zeroes score. Coins, upgrades and clouds carry over.
            if (keyboardState.IsKeyDown(Keys.Enter) && playerDead)
            {
                playerDead = false;
                player = new Player();
                groundObjects.Clear();
                bushObjects.Clear();
                powerupObjects.Clear();
                Random random = new Random();
                for (int i = 0; i < 5; i++)
                {
                    Ground ground = new Ground(groundTexture, new Vector2(1000 * i + 200 * i, 300 + random.Next(100, 300)));
                    ground.width = 1000;
                    groundObjects.Add(ground);
                }
                // The new Player needs its content loaded again, using the device and manager
                // stored by LoadContent.
                player.LoadContent(gd, cm);
                score = 0;
            }

            //Upgrade purchase
            if (playerDead)
            {
                // A key counts only on the frame it goes down, so one press buys once.
                if (!doubleJump && coins >= 10 && keyboardState.IsKeyDown(Keys.D1) && lastKeyboardState.IsKeyUp(Keys.D1))
                {
                    coins -= 10;
                    doubleJump = true;
                    purchaseSound.Play();
                }
                // The jump upgrade costs 10 coins for the first two purchases (jumpAdd 0, 30),
                // then rises by 10 each time: at jumpAdd 60 it costs 20, and at 90 it costs 30.
                // Integer division happens before the multiply.
                if (coins >= Math.Max(10, jumpAdd / 30 * 10) && keyboardState.IsKeyDown(Keys.D2) && lastKeyboardState.IsKeyUp(Keys.D2))
                {
                    coins -= Math.Max(10, jumpAdd / 30 * 10);
                    jumpAdd += 30;
                    purchaseSound.Play();
                }
            }
            // Stored after both purchase checks so the next frame can tell a new press from a held
            // key.
            lastKeyboardState = keyboardState;

            rotation -= 0.05f;

            //Check if ground goes off screen, delete it
            foreach (Ground g in groundObjects)
            {
                //Update ground position
                g.position.X -= player.speed;

                //Delete offscreen ground
                if (g.position.X < -g.width)
                {
                    // A segment is gone once its right edge passes x 0. It is queued here, and its
                    // replacement is built in the same step.
                    groundObjectsDel.Add(g);

                    //Create new ground
                    int size = groundObjects.Count;
                    Random random = new Random();
                    // The x comes from the count before this frame's removals. With 5 segments it
                    // is 1000 * 5 + 200 = 5200, and the apple and bushes below use the same 1000 *
                    // size base.
                    Ground ground = new Ground(groundTexture, new Vector2(1000 * (size) + 200, 300 + random.Next(100, 300)));
                    ground.width = 1000;

                    //Create new powerups
                    if (random.NextDouble() < .1)
                    {
                        Powerup newPowerup = new Powerup();
                        newPowerup.texture = appleTexture;
                        // About one new segment in ten gets an apple, 500 pixels into the segment.
                        // Subtracting the texture height rests the apple on the segment top.
                        newPowerup.X = 1000 * (size) + 700;
                        newPowerup.Y = (int)ground.position.Y - newPowerup.texture.Height;
                        powerupObjects.Add(newPowerup);
                    }
                    //Create new bushes
                    int numBushes = random.Next(0, 3);
                    if (numBushes > 0)
                    {
                        // The numBushes > 0 guard keeps this from dividing by zero. For two bushes
                        // the spacing is (1000 - 100) / 2 = 450, placing them 200 and 650 pixels
                        // into the segment.
                        int spaceBetween = (ground.width - 100) / numBushes;

                        for (int x = 0; x < numBushes; x++)
                        {
                            Bush bush = new Bush();
                            bush.X = 1000 * (size) + 400 + spaceBetween * x;
                            bush.texture = bushTexture;
                            bush.Y = (int)ground.position.Y - bush.texture.Height;
                            bushObjects.Add(bush);
                        }
                    }

                    groundObjectsNew.Add(ground);
                }
            }
            //Update powerup position
            foreach (Powerup p in powerupObjects)
            {
                // Powerups drop out at a fixed x of -100, while bushes use their texture width.
                p.X -= player.speed;
                if (p.X < -100)
                    powerupObjectsDel.Add(p);
            }
            foreach (Bush b in bushObjects)
            {
                b.X -= player.speed;
                if (b.X < -b.texture.Width)
                    bushObjectsDel.Add(b);
            }

            //Remove
            foreach (Ground g in groundObjectsDel)
            {
                // Applied only now, after every list has scrolled, so no list changes while it is
                // being iterated.
                groundObjects.Remove(g);
            }
            //Add
            foreach (Ground g in groundObjectsNew)
            {
                groundObjects.Add(g);
            }
            //Remove
            foreach (Powerup p in powerupObjectsDel)
            {
                powerupObjects.Remove(p);
            }
            //Remove
            foreach (Bush b in bushObjectsDel)
            {
                bushObjects.Remove(b);
            }

            //Update clouds
            foreach (Cloud c in cloudObjects)
            {
                c.Update();
                // A cloud past x -300 is recycled at x 1000 with a new texture and a speed of 5 to
                // 9, faster than its starting 2 to 4.
                if (c.X < -300)
                {
                    // Next(1, 5) returns 1 to 4, one for each cloud texture in Draw.
                    c.Type = new Random().Next(1, 5);
                    c.Y = 10;
                    c.X = 1000;
                    c.Speed = new Random().Next(5, 10);
                }
            }

            // Cleared each frame so that a segment is removed or added only once.
            groundObjectsDel.Clear();
            groundObjectsNew.Clear();

            // The player moves last, against the lists after this frame's removals and additions.
            if (!playerDead)
                player.Update(gameTime, groundObjects, powerupObjects, bushObjects);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // LinearWrap sampling lets Ground.Draw tile its texture. BackToFront sorting orders
            // the sprites by layer depth.
            spriteBatch.Begin(SpriteSortMode.BackToFront, null, SamplerState.LinearWrap, null, null);

            foreach (Ground g in groundObjects)
                g.Draw(spriteBatch);

            foreach (Powerup p in powerupObjects)
                spriteBatch.Draw(p.texture, p.rect, Color.White);

            foreach (Bush b in bushObjects)
                spriteBatch.Draw(b.texture, b.rect, Color.White);

            //Draw clouds
            foreach (Cloud c in cloudObjects)
            {
                // Type 1 to 4 selects one of the four cloud textures, and any other value draws
                // nothing.
                switch (c.Type)
                {
                    case 1:
                        spriteBatch.Draw(cloud1, new Rectangle(c.X, c.Y, cloud1.Width, cloud1.Height), Color.White);
                        break;
                    case 2:
                        spriteBatch.Draw(cloud2, new Rectangle(c.X, c.Y, cloud2.Width, cloud2.Height), Color.White);
                        break;
                    case 3:
                        spriteBatch.Draw(cloud3, new Rectangle(c.X, c.Y, cloud3.Width, cloud3.Height), Color.White);
                        break;
                    case 4:
                        spriteBatch.Draw(cloud4, new Rectangle(c.X, c.Y, cloud4.Width, cloud4.Height), Color.White);
                        break;
                }
            }

            if (!playerDead)
                player.Draw(gameTime, spriteBatch);
            if (playerDead)
            {
                // Red at 0.1 alpha over 800 by 600 pixels tints the scene behind the death text.
                Primitives2D.FillRectangle(spriteBatch, new Rectangle(0, 0, 800, 600), new Color(Color.Red, .1f));
                spriteBatch.DrawString(font, "You died!", new Vector2(10, 10), Color.White);
                // Shows score / 750 rounded down, so 2000 meters reads as 2 coins. This line only
                // displays that figure.
                spriteBatch.DrawString(font, "You ran " + score + " meters and earned " + Math.Floor((double)score / 750) + " coins", new Vector2(10, 10 + font.MeasureString("Score").Y), Color.White);
                // Draws the first 125-pixel-wide frame of the sprite sheet, spun by rotation
                // around origin (87, half height) at screen point (400, 300).
                spriteBatch.Draw(playerTexture, new Rectangle(400, 300, 125, playerTexture.Height), new Rectangle(0, 0, 125, playerTexture.Height), Color.White, rotation, new Vector2(87, playerTexture.Height/2), SpriteEffects.None, 0);
                spriteBatch.DrawString(font, "Press enter to restart!", new Vector2(10, 10 + font.MeasureString("Score").Y * 2), Color.White);

                //Draw upgrades
                spriteBatch.DrawString(font, "UPGRADES", new Vector2(11, 401), Color.Black);
                // Drawn one pixel up and left of the black copy to give a shadow; the score text
                // uses the same offset.
                spriteBatch.DrawString(font, "UPGRADES", new Vector2(10, 400), Color.White);

                spriteBatch.DrawString(font, "10 coins - double jump", new Vector2(10, font.MeasureString("UPGRADES").Y + 400), Color.White);
                spriteBatch.DrawString(font, coins + " coins", new Vector2(40 + font.MeasureString("UPGRADES").X, 400), Color.White);

                // Uses the same price formula as the purchase check in Update, so the shown price
                // matches the charged one.
                spriteBatch.DrawString(font, Math.Max(10, jumpAdd / 30 * 10) + " coins - jump height", new Vector2(10, font.MeasureString("UPGRADES").Y + 420), Color.White);

                // Once double jump is bought, its line is struck through instead of offering key
                // 1.
                if (doubleJump)
                    Primitives2D.DrawLine(spriteBatch, new Vector2(10, font.MeasureString("UPGRADES").Y + 415), new Vector2(10 + font.MeasureString("10 coins - double jump").X, font.MeasureString("UPGRADES").Y + 415), Color.Black, 3);
                else
                    spriteBatch.DrawString(font, "Press 1 to buy", new Vector2(50 + font.MeasureString("10 coins - double jump").X, font.MeasureString("UPGRADES").Y + 400), Color.Purple);

                spriteBatch.DrawString(font, "Press 2 to buy", new Vector2(50 + font.MeasureString(Math.Max(10, jumpAdd / 30 * 10) + " coins - jump height").X, font.MeasureString("UPGRADES").Y + 420), Color.Purple);
            }
            else
            {
                // Right-aligns the score to x 800 by subtracting the measured text width.
                spriteBatch.DrawString(font, score + "m", new Vector2(800 - font.MeasureString(score + "m").X + 1, 6), Color.Black);
                spriteBatch.DrawString(font, score + "m", new Vector2(800 - font.MeasureString(score + "m").X, 5), Color.White);
            }

            spriteBatch.End();
        }
    }

    /// <summary>
    /// A scrolling platform. Position is its top-left corner, and the caller sets width after
    /// construction.
    /// </summary>
    public class Ground
    {
        public Texture2D groundTexture;
        public Vector2 position;
        /// <summary>
        /// Gray fill drawn beneath the grass strip.
        /// </summary>
        public Color groundBase = new Color(146, 146, 146);
        public int width;

        public Ground(Texture2D groundTexture, Vector2 groundPosition)
        {
            position = groundPosition;
            this.groundTexture = groundTexture;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The source width matches the on-screen width, so with a wrapping sampler the grass
            // repeats across the whole segment.
            spriteBatch.Draw(groundTexture, new Rectangle((int)position.X, (int)position.Y, width, groundTexture.Height), new Rectangle(0, 0, width, groundTexture.Height), Color.White);
            // Fills from under the grass down to y 600. A top at 450 with grass 50 high fills 600
            // - 450 - 50 = 100 pixels.
            Primitives2D.FillRectangle(spriteBatch, new Rectangle((int)position.X, (int)position.Y + groundTexture.Height, width, 600 - (int)position.Y - groundTexture.Height), groundBase);
        }
    }

    /// <summary>
    /// A cloud's position in pixels. Update moves it left by Speed, and GameState picks its Type
    /// and recycles it.
    /// </summary>
    public class Cloud
    {
        public int X = 0;
        public int Y = 0;
        public int Speed = 3;
        public int Type = 1;

        public Cloud(int X, int Y)
        {
            this.X = X;
            this.Y = Y;
        }
        public void Update()
        {
            X -= Speed;
        }
    }
    /// <summary>
    /// rect is rebuilt on each read from X, Y and the texture size, so texture must be set before
    /// rect is read.
    /// </summary>
    public class Powerup
    {
        public Texture2D texture;
        public int X;
        public int Y;
        public Rectangle rect
        {
            get
            {
                return new Rectangle(X, Y, texture.Width, texture.Height);
            }
        }
    }

    /// <summary>
    /// Uses the same rect rule as Powerup: texture must be set before rect is read.
    /// </summary>
    public class Bush
    {
        public Texture2D texture;
        public int X;
        public int Y;
        public Rectangle rect
        {
            get
            {
                return new Rectangle(X, Y, texture.Width, texture.Height);
            }
        }
    }
}
