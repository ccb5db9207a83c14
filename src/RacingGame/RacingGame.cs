using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GeometryObject;
using SimpleAnimation;

namespace RacingGame
{
    /// <summary>
    /// Terrain, a closed track over it and a windmill beside it, driven over with the arrow keys;
    /// the car is the camera.
    /// </summary>
    class RacingGame : Game
    {
        GraphicsDeviceManager graphics;
        TerrainPlane terrain;
        Track track;
        windmill mill;

        Matrix view;
        Matrix projection;

        Vector3 position;
        Vector3 heading;
        Vector3 up = Vector3.Up;
        float speed;

        /// <summary>
        /// Speed gained or lost per second while Up or Down is held, and radians turned per second
        /// while Left or Right is held.
        /// </summary>
        float acceleration = 600.0f;
        float turnSpeed = 1.5f;
        /// <summary>
        /// How far above the road the eye sits.
        /// </summary>
        float eyeHeight = 2.0f;

        public RacingGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            Texture2D heightmap = Content.Load<Texture2D>("heightmap");
            terrain = new TerrainPlane(GraphicsDevice, heightmap, 10, 10);
            terrain.effect = new BasicEffect(GraphicsDevice, null);

            track = new Track(terrain);
            track.effect = new BasicEffect(GraphicsDevice, null);
            track.Fenceeffect = new BasicEffect(GraphicsDevice, null);

            // On the ground beside the start of the track.
            mill = new windmill();
            mill.Load(Content);
            Vector3 millPosition = new Vector3(-0.4f * terrain.Size.X, 0, -0.4f * terrain.Size.Z);
            millPosition.Y = terrain.GetHeight(millPosition);
            mill.Position = millPosition;

            position = track.inputpoints[0];
            heading = track.inputpoints[1] - position;
            heading.Normalize();
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 4.0f / 3.0f, 1.0f, 10000.0f);
        }

        protected override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (keys.IsKeyDown(Keys.Escape))
                Exit();
            if (keys.IsKeyDown(Keys.Up))
                speed += acceleration * seconds;
            if (keys.IsKeyDown(Keys.Down))
                speed -= acceleration * seconds;
            if (keys.IsKeyDown(Keys.Left))
                heading = Vector3.Transform(heading, Matrix.CreateFromAxisAngle(Vector3.Up, turnSpeed * seconds));
            if (keys.IsKeyDown(Keys.Right))
                heading = Vector3.Transform(heading, Matrix.CreateFromAxisAngle(Vector3.Up, -turnSpeed * seconds));

            // GetHeight picks the segment under the car, which GetVectorFromCenterLine then uses.
            position += heading * speed * seconds;
            position.Y = track.GetHeight(position);
            position += track.GetVectorFromCenterLine(position);
            up = track.GetNormal(position);

            Vector3 eye = position + up * eyeHeight;
            view = Matrix.CreateLookAt(eye, eye + heading, up);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Blue);
            foreach (BasicEffect effect in new BasicEffect[] { (BasicEffect)terrain.effect, track.effect, track.Fenceeffect })
            {
                effect.World = Matrix.Identity;
                effect.View = view;
                effect.Projection = projection;
            }
            terrain.Draw(GraphicsDevice);
            track.Draw(graphics);
            mill.Draw(Matrix.Identity, view, projection, GraphicsDevice);
            base.Draw(gameTime);
        }
    }
}
