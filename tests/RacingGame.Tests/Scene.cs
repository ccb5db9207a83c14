using System;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GeometryObject;
using Xunit;

// TerrainPlane's grid size is static, shared by every terrain: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RacingGame
{
    /// <summary>
    /// Builds what the tests draw: a device, and terrain from a heightmap made here.
    /// </summary>
    static class Scene
    {
        public static GraphicsDeviceManager Graphics()
        {
            return new GraphicsDeviceManager(new Game());
        }

        /// <summary>
        /// An n by n heightmap whose red channel at row i, column j is height(i, j); green and blue
        /// are noise that must not count.
        /// </summary>
        public static TerrainPlane Terrain(GraphicsDevice g, int n, Func<int, int, int> height)
        {
            Texture2D heightmap = new Texture2D(g, n, n);
            Color[] data = new Color[n * n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    data[i * n + j] = new Color((byte)height(i, j), (byte)(7 * i + j), 200);
            heightmap.SetData(data);
            TerrainPlane terrain = new TerrainPlane(g, heightmap, 10, 10);
            terrain.effect = new BasicEffect(g, null);
            return terrain;
        }

        public static Track Track(GraphicsDeviceManager graphics, TerrainPlane terrain)
        {
            Track track = new Track(terrain);
            track.effect = new BasicEffect(graphics.GraphicsDevice, null);
            track.Fenceeffect = new BasicEffect(graphics.GraphicsDevice, null);
            return track;
        }

        public static List<TrackSegment> Segments(Track track)
        {
            return (List<TrackSegment>)typeof(Track).GetField("segments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(track);
        }
    }
}
