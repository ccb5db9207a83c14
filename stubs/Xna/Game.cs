// Stand-in for the game loop, window and keyboard of XNA Framework 3.1: standard input stands in
// for the keyboard and one printed line a frame for the screen.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsDeviceManager;
        bool exiting;

        public Game()
        {
            Content = new ContentManager();
        }

        public ContentManager Content { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager.GraphicsDevice; }
        }

        /// <summary>
        /// Runs Initialize, then one frame of 1/60 s for each line of standard input, the line naming
        /// the keys held in it, until the input ends or Exit is called. After each frame it prints
        /// the primitives drawn and the eye of the View matrix of the frame's last draw.
        /// </summary>
        public void Run()
        {
            Initialize();
            GameTime gameTime = new GameTime(TimeSpan.FromSeconds(1.0 / 60.0));
            string line;
            for (int frame = 1; !exiting && (line = Console.ReadLine()) != null; frame++)
            {
                Keyboard.State = new KeyboardState(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Select(name => (Keys)Enum.Parse(typeof(Keys), name, true)).ToArray());
                GraphicsDevice.PrimitiveCount = 0;
                Update(gameTime);
                Draw(gameTime);
                BasicEffect last = GraphicsDevice.LastEffect as BasicEffect;
                Num.Matrix4x4 eye;
                Num.Matrix4x4.Invert(last == null ? Num.Matrix4x4.Identity : last.View.M, out eye);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "frame {0}: {1} primitives, eye {2:0.0} {3:0.0} {4:0.0}",
                    frame, GraphicsDevice.PrimitiveCount, eye.M41, eye.M42, eye.M43));
            }
        }

        public void Exit()
        {
            exiting = true;
        }

        public void Dispose()
        {
        }

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            GraphicsDevice = new GraphicsDevice();
            game.graphicsDeviceManager = this;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
    }

    public class GameTime
    {
        internal GameTime(TimeSpan elapsedGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
    }
}

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        Escape,
        Left,
        Up,
        Right,
        Down
    }

    public static class Keyboard
    {
        internal static KeyboardState State;

        public static KeyboardState GetState()
        {
            return State;
        }
    }

    public struct KeyboardState
    {
        Keys[] pressed;

        public KeyboardState(params Keys[] keys)
        {
            pressed = keys;
        }

        public bool IsKeyDown(Keys key)
        {
            return pressed != null && pressed.Contains(key);
        }
    }
}
