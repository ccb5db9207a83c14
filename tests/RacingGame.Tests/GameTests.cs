/*
 * Tests the windmill and the whole game against the graphics device, which counts primitives and
 * keeps the effect of the last draw instead of rendering. The first test loads the windmill from
 * the content folder, draws it twice and reads the world and view matrices back from that effect.
 * The second feeds key lines to Run through standard input and parses the line printed for each
 * frame to follow the eye along the track.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SimpleAnimation;
using Xunit;

namespace RacingGame
{
    public class GameTests
    {
        [Fact]
        public void WindmillLoadsFromContentAndDrawsAtPositionScaledByFive()
        {
            GraphicsDeviceManager graphics = Scene.Graphics();
            windmill mill = new windmill();
            mill.Load(new ContentManager { RootDirectory = "Content" });
            mill.Position = new Vector3(10, 20, 30);
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 100), new Vector3(), Vector3.Up);

            mill.Draw(Matrix.Identity, view, Matrix.Identity, graphics.GraphicsDevice);

            Assert.True(graphics.GraphicsDevice.PrimitiveCount > 0);
            BasicEffect effect = (BasicEffect)graphics.GraphicsDevice.LastEffect;
            // The point (1, 0, 0) is scaled by 5 to (5, 0, 0) and then moved by Position (10, 20,
            // 30), giving (15, 20, 30).
            Assert.Equal(new Vector3(15, 20, 30), Vector3.Transform(new Vector3(1, 0, 0), effect.World));
            Assert.Equal(view, effect.View);
            mill.Draw(Matrix.Identity, view, Matrix.Identity, graphics.GraphicsDevice);
            // The second draw must end on the very same effect object, so the windmill keeps its
            // effects from one draw to the next.
            Assert.Same(effect, graphics.GraphicsDevice.LastEffect);
        }

        [Fact]
        public void GameDrivesAlongTheRoadAndDrawsEveryFrameUntilEscape()
        {
            // Only five frames run: Escape on the fifth calls Exit, and Run checks the exit flag
            // before it reads the sixth line.
            Console.SetIn(new StringReader("Up\nUp\nUp\nUp\nEscape\nUp\n"));
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            RacingGame game = new RacingGame();
            game.Run();

            Track track = (Track)typeof(RacingGame).GetField("track", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            int map = new ContentManager { RootDirectory = "Content" }.Load<Texture2D>("heightmap").Width;
            // A map-by-map heightmap gives (map - 1)² cells of two triangles each, plus 6
            // primitives per track segment; each frame must draw more than this.
            int terrainAndTrack = (map - 1) * (map - 1) * 2 + 6 * Scene.Segments(track).Count;
            Vector3 start = track.inputpoints[0], ahead = track.inputpoints[1] - start;
            float travelled = 0;
            Match[] frames = Regex.Matches(output.ToString(), @"frame (\d+): (\d+) primitives, eye (\S+) (\S+) (\S+)").ToArray();
            Assert.Equal(5, frames.Length);
            foreach (Match frame in frames)
            {
                Assert.True(int.Parse(frame.Groups[2].Value) > terrainAndTrack);
                Vector3 eye = new Vector3(float.Parse(frame.Groups[3].Value), float.Parse(frame.Groups[4].Value), float.Parse(frame.Groups[5].Value));
                // The eye is raised 2 along the road normal, not straight up, so on a tilted road
                // it sits slightly lower; the range allows for that and for the one-decimal print.
                Assert.InRange(eye.Y - track.GetHeight(eye), 1.9f, 2.1f);
                // Progress is measured along the direction from the first to the second input
                // point, so every frame must be further along than the one before, starting above
                // 0.
                Assert.True(Vector3.Dot(eye - start, ahead) > travelled);
                travelled = Vector3.Dot(eye - start, ahead);
            }
        }
    }
}
