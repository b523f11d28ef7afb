/*
 * Simulates the running player. Each update advances the sprite animation, starts a jump on Space,
 * moves the player right until it is centred, and slowly raises speed. It then checks the player's
 * foot strip against ground platforms before applying gravity or jump motion. Powerups and bushes
 * change speed, or the shared score, through static GameState members and are removed through
 * GameState. Dropping below the screen sets GameState.playerDead and converts score into coins.
 * LoadContent must run before Update or Draw, because the frame count and the collision boxes use
 * the sprite sheet's size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace Chaos
{
    public enum PlayerState
    {
        Walking,
        Jumping
    }

    public class Player
    {
        private Texture2D spriteSheet;
        private Texture2D speedMeter;
        /// <summary>
        /// Width of one animation frame; each frame uses the sheet's full height.
        /// </summary>
        private int spriteSize = 130;
        /// <summary>
        /// frames is computed in LoadContent as the sheet width divided by spriteSize, rounded
        /// down; X and Y are the sprite's top-left screen position.
        /// </summary>
        private int frame = 0, frames = 0, fpsCounter = 0, X = 0, Y = 0;
        private bool loop = true, moving = true;

        /// <summary>
        /// Added to downwardVelocity while falling and subtracted from upwardVelocity while rising,
        /// once per update.
        /// </summary>
        private float gravity = 0.3f;
        /// <summary>
        /// Increments from acceleration stop once speed exceeds 40, and the speed meter is full at
        /// 40.
        /// </summary>
        public int speed = 6;

        private Vector2 startingPosition;
        private Vector2 jumpSpeed;
        private Vector2 jumpDirection;

        private PlayerState state = PlayerState.Walking;
        SoundEffect deathSound;
        SoundEffect powerupSound;
        SoundEffect jumpSound;
        SoundEffect hitSound;

        private List<Ground> groundObjects;
        private float downwardVelocity = 0;
        /// <summary>
        /// Extra lift added to jumpSpeed.Y each rising update; it decays by gravity and is set to
        /// 3.0 when a jump ends.
        /// </summary>
        private float upwardVelocity = 6.5f;
        /// <summary>
        /// Accumulates 0.005 per update and triggers a speed increase when it rounds to 1; that
        /// takes about 80 updates from 0.1 and about 100 after each reset to 0.
        /// </summary>
        private float forwardsVelocity = 0.1f;

        private bool touchingGround = false;
        private bool falling = false;

        private SpriteFont font;
        private bool displayPowerupMessage = true;
        private bool doubleJumped = false;
        private string powerupMessage = "";
        private TimeSpan powerupMessageTime;

        public Player()
        {
            // Taken from speed at construction (6), so later speed changes do not alter the jump
            // height step.
            jumpSpeed = new Vector2(speed, speed);
            jumpDirection = Vector2.Zero;

        }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager Content)
        {
            // Load the player sprite sheet
            spriteSheet = Texture2D.FromFile(graphicsDevice, "Content/TwilightSprite.png");
            speedMeter = Texture2D.FromFile(graphicsDevice, "Content/SpeedMeter.png");
            deathSound = Content.Load<SoundEffect>("Sounds/Death");
            powerupSound = Content.Load<SoundEffect>("Sounds/Coin");
            jumpSound = Content.Load<SoundEffect>("Sounds/Jump");
            hitSound = Content.Load<SoundEffect>("Sounds/Hit");
            font = Content.Load<SpriteFont>("Arial");

            // Frames in sprite sheet
            frames = (int)Math.Floor((double)spriteSheet.Width / spriteSize );
        }
        public void Update(GameTime gameTime, List<Ground> groundObjects, List<Powerup> powerupObjects, List<Bush> bushObjects)
        {
            // Control sprite animation (specifically loops it)
            if (moving || !loop)
            {
                // The counter resets after passing 2, so the frame advances once every third
                // update.
                fpsCounter++;
                if (fpsCounter > 2)
                {
                    // When not looping, the animation runs to the end, wraps to frame 0 and holds
                    // there; with 4 frames it goes 2, 3, 0 and then stops.
                    if (!(!loop && frame == 0))
                        frame++;
                    if (frame >= frames)
                        frame = 0;
                    fpsCounter = 0;
                }
            }

            // Process our keyboard
            KeyboardState keyboardState = Keyboard.GetState();
            Keys[] pressedKeys = keyboardState.GetPressedKeys();
            for(int i = 0; i < pressedKeys.Length; i++)
            {
                switch (pressedKeys[i])
                {
                    // Space key -- start jumping
                    case Keys.Space:
                        // A jump can only start from walking and not while falling, which blocks
                        // starting a new jump in mid-air.
                        if (state != PlayerState.Jumping && !falling)
                        {
                            state = PlayerState.Jumping;
                            // The start point is the reference used later to measure how high the
                            // jump has risen.
                            startingPosition = new Vector2(X, Y);
                            jumpDirection.Y = jumpSpeed.Y;
                            jumpSound.Play();
                            moving = loop = false;
                        }
                        break;

                    default:
                        // Any other held key stops the looping animation; ground contact later in
                        // the same update turns it back on.
                        moving = loop = false;
                        break;
                }
            }
            
            // The player moves right only until the sprite is centred on the 800-pixel screen, at
            // X = 335; after that the speed drives the scrolling instead.
            if (!(X >= (400 - spriteSize/2)))
            {
                X += speed ;
            }

            touchingGround = false;

            // Accerelate the player
            forwardsVelocity += 0.005f;
            // The increase only applies while speed is 40 or less, so it can reach 41 at most this
            // way.
            if (((int)Math.Round(forwardsVelocity)) >= 1 && speed <= 40)
            {
                speed++;
                forwardsVelocity = 0.0f;
            }

            this.groundObjects = groundObjects;
            // The test compares a 10-pixel strip at the bottom of the sprite, inset 40 pixels from
            // its left edge, with the top 10 pixels of each platform.
            foreach (Ground currentPlatform in groundObjects)
            {
                // If the player's behind is touching the platform
                if (new Rectangle(((int)currentPlatform.position.X), ((int)currentPlatform.position.Y), currentPlatform.width, 10).Intersects(new Rectangle(X + 40, Y + spriteSheet.Height - 10, spriteSize - 40, 10)))
                {
                    touchingGround = true;
                    moving = loop = true;
                    falling = false;
                    break;
                }
            }


            // Check for nomming powerups
            foreach (Powerup powerup in powerupObjects)
            {
                // The body box also skips the sprite's leftmost 40 pixels and spans its full
                // height.
                if (powerup.rect.Intersects(new Rectangle(X + 40, Y, spriteSize - 40, spriteSheet.Height)))
                {
                    powerupSound.Play();
                    GameState.RemovePowerup(powerup);
                    powerupMessageTime = gameTime.TotalGameTime;
                    // Next(0, 10) yields 0 to 9, giving speed up 4 in 10, slow down 3 in 10 and
                    // score boost 3 in 10.
                    switch (new Random().Next(0, 10))
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                            powerupMessage = "SPEED UP!";
                            displayPowerupMessage = true;
                            // Next(1, 3) yields 1 or 2.
                            speed += new Random().Next(1, 3);
                            break;

                        case 4:
                        case 5:
                        case 6:
                            powerupMessage = "SLOW DOWN!";
                            displayPowerupMessage = true;
                            speed -= new Random().Next(1, 3);
                            break;

                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            powerupMessage = "SCORE BOOST!";
                            displayPowerupMessage = true;
                            GameState.score += 1000;
                            break;
                    }
                }
            }
            // Check for running into bushes
            foreach (Bush bush in bushObjects)
            {
                if (bush.rect.Intersects(new Rectangle(X + 40, Y, spriteSize - 40, spriteSheet.Height)))
                {
                    GameState.RemoveBush(bush);
                    hitSound.Play();
                    // A bush lowers speed by 2 only when speed is above 3; for example, 4 becomes
                    // 2, while 3 is left unchanged.
                    if (speed > 3)
                        speed -= 2;
                }


            }

            // Don't fall when on land or jumping
            if (!touchingGround && state != PlayerState.Jumping)
            {
                // Velocity grows by 0.3 per update but Y moves by its truncated value, so nothing
                // moves for three updates and the fourth (1.2) moves 1 pixel.
                downwardVelocity += gravity;
                Y += (int)downwardVelocity;
                moving = loop = false;
                falling = true;
            }

            else if (touchingGround)
            {
                downwardVelocity = 0;
                moving = loop = true;
                falling = false;
            }

            // Handle jumping calculations
            if (state == PlayerState.Jumping)
            {
                // The jump ends once the player is more than 150 + GameState.jumpAdd pixels above
                // where it started.
                if ((startingPosition.Y - Y) > (150 + GameState.jumpAdd))
                {
                    jumpDirection = Vector2.Zero;
                    state = PlayerState.Walking;
                    upwardVelocity = 3.0f;
                    downwardVelocity = 0;
                    // If Space is still held, double jumps are enabled and none has been used yet,
                    // falling stays false, so the next update can start a second jump from this
                    // height; after that jump ends, the flag clears and the player falls.
                    if (!keyboardState.IsKeyDown(Keys.Space) || !GameState.doubleJump || doubleJumped)
                    {
                        falling = true;
                        doubleJumped = false;
                    }
                    else
                        doubleJumped = true;
                }

                else
                {
                    // Each rising update lifts by jumpSpeed.Y plus the truncated lift; the first
                    // jump's first step is 6 + 6 = 12 pixels.
                    Y -= (int)jumpSpeed.Y + (int)upwardVelocity;
                    // The lift stops decaying once it is at or below gravity, so the climb never
                    // slows to less than jumpSpeed.Y.
                    if (upwardVelocity > gravity)
                        upwardVelocity -= gravity;
                }
             }

            // Hide powerup message after 5 seconds
            if (displayPowerupMessage && (gameTime.TotalGameTime.TotalSeconds - powerupMessageTime.TotalSeconds > 5))
                displayPowerupMessage = false;

            // If player is dead
            if (Y > 600)
            {
                GameState.playerDead = true;
                // One coin for each whole 750 points of score; for example, 2000 points gives 2.
                GameState.coins += (int)Math.Floor(((double)GameState.score / 750));
                deathSound.Play();
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The source rectangle selects the current frame's column on the sheet.
            spriteBatch.Draw(spriteSheet, new Rectangle(X, Y, spriteSize, spriteSheet.Height), new Rectangle(frame * spriteSize, 0, spriteSize, spriteSheet.Height), Color.White);
            // The meter is 200 pixels wide at speed 40; speed 10 draws 50 pixels.
            spriteBatch.Draw(speedMeter, new Rectangle(5, 5, (int)Math.Round(200 * (speed / 40d)), speedMeter.Height), Color.White);

            if (displayPowerupMessage)
                spriteBatch.DrawString(font, powerupMessage, new Vector2(5, 600 - font.MeasureString(powerupMessage).Y), Color.Red);
        }

    }
}
