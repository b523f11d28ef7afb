using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework.Input;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Chaos.Tests
{
    /// <summary>
    /// Runs a real MLPGame frame by frame, with keys held through MonoGame's own keyboard state.
    /// One game serves the whole test run, on one thread where its GL context is current: a
    /// second game in the same process breaks the first one's window and sound. Each test gets
    /// a new GameState, built as MLPGame builds it, on the title screen.
    /// </summary>
    public class GameDriver
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static readonly FieldInfo keysField = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);
        static MLPGame game;

        public MLPGame Game { get { return game; } }

        static GameDriver()
        {
            new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true }.Start();
        }

        public GameDriver(bool play = true)
        {
            MLPGame.state = States.TitleScreen;
            MLPGame.Paused = false;
            GameState.playerDead = false;
            GameState.score = GameState.coins = GameState.jumpAdd = 0;
            GameState.doubleJump = false;
            On(() =>
            {
                if (game == null)
                {
                    game = new MLPGame();
                    game.IsFixedTimeStep = false;
                    game.RunOneFrame();
                }
                GameState run = new GameState();
                run.LoadContent(game.GraphicsDevice, game.Content);
                typeof(MLPGame).GetField("mainGame", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, run);
            });
            if (play)
                Frames(1, Keys.Enter);
        }

        static void On(Action action)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            done.Wait();
            if (error != null)
                ExceptionDispatchInfo.Throw(error);
        }

        /// <summary>Runs n frames (one Update and one Draw each) with the given keys held.</summary>
        public void Frames(int n, params Keys[] held)
        {
            On(() =>
            {
                // MonoGame hands the game's own list of held keys to Keyboard when it starts.
                List<Keys> keys = (List<Keys>)keysField.GetValue(null);
                keys.Clear();
                keys.AddRange(held);
                for (int i = 0; i < n; i++)
                    game.RunOneFrame();
                keys.Clear();
            });
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public GameState Run { get { return Field<GameState>(Game, "mainGame"); } }
        public Player Player { get { return Field<Player>(Run, "player"); } }
        public int X { get { return Field<int>(Player, "X"); } }
        public int Y { get { return Field<int>(Player, "Y"); } }
        public List<Ground> Ground { get { return Field<List<Ground>>(Run, "groundObjects"); } }

        /// <summary>Takes the ground away and runs until the runner has fallen off the screen.</summary>
        public void Die()
        {
            Ground.Clear();
            Frames(80);
        }
    }
}
