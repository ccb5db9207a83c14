/*
 * These tests build a 64-by-64 terrain that is flat at height 60, a track over it and that track's
 * segments, all through Scene helpers in the constructor. xUnit makes a new instance for each
 * test, so every test starts from a freshly built graphics device, terrain and track. The tests
 * check that the segments form a closed loop, that road height and normal queries agree with each
 * segment, the pull back toward the center line, and draw and primitive counts taken from the
 * graphics device.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GeometryObject;
using Xunit;

namespace RacingGame
{
    /// <summary>
    /// A track over flat ground at height 60, whose low control points the road must be lifted over.
    /// </summary>
    public class TrackTests
    {
        GraphicsDeviceManager graphics = Scene.Graphics();
        TerrainPlane terrain;
        Track track;
        List<TrackSegment> segments;

        public TrackTests()
        {
            // The lambda gives height 60 at every grid point (i, j).
            terrain = Scene.Terrain(graphics.GraphicsDevice, 64, (i, j) => 60);
            track = Scene.Track(graphics, terrain);
            segments = Scene.Segments(track);
        }

        [Fact]
        public void TrackIsAClosedBankedRoadLiftedClearOfTheTerrain()
        {
            float lowest = float.MaxValue;
            for (int i = 0; i < segments.Count; i++)
            {
                TrackSegment segment = segments[i];
                // Each segment heads for the next, and the last for the first.
                Vector3 toNext = segments[(i + 1) % segments.Count].position - segment.position;
                // Normalizing compares direction only, so segment spacing does not matter.
                toNext.Normalize();
                Assert.True(Vector3.Distance(toNext, segment.forward) < 1e-4f);

                // A point a unit into the segment lies on its road, under its up.
                Vector3 onRoad = segment.position + segment.forward;
                Assert.Equal(onRoad.Y, track.GetHeight(onRoad), 0.01f);
                Assert.Equal(segment.up, track.GetNormal(onRoad));
                // This is the segment's clearance above the ground under it; the loop keeps the
                // smallest.
                lowest = Math.Min(lowest, segment.position.Y - terrain.GetHeight(segment.position));
            }
            // A clearance of 5 over flat ground at 60 means the lowest segment sits at height 65.
            Assert.Equal(5, lowest, 0.01f);
            // At least one segment is banked, since its right vector tilts more than 0.1 in Y.
            Assert.Contains(segments, segment => Math.Abs(segment.right.Y) > 0.1f);
        }

        [Fact]
        public void VectorFromCenterLineIsZeroWithin15AndPushesBackBeyond()
        {
            TrackSegment segment = segments[0];
            // The result is unused; this height lookup at the segment runs before the center-line
            // queries.
            track.GetHeight(segment.position);

            Assert.Equal(new Vector3(), track.GetVectorFromCenterLine(segment.position + segment.right * 10));
            // At 18 units out, the point is 3 past the 15-unit band (18 − 15 = 3), so the push has
            // length 3 and points along −right.
            Vector3 push = track.GetVectorFromCenterLine(segment.position + segment.right * 18);
            Assert.Equal(-3, Vector3.Dot(push, segment.right), 3);
            Assert.Equal(3, push.Length(), 3);
        }

        [Fact]
        public void DrawDrawsTheRoadAndBothFencesOfEverySegment()
        {
            track.Draw(graphics);

            // Three draws per segment, for the road and two fences, with two triangles each, make
            // 6 primitives per segment.
            Assert.Equal(3 * segments.Count, graphics.GraphicsDevice.DrawCount);
            Assert.Equal(6 * segments.Count, graphics.GraphicsDevice.PrimitiveCount);

            // Each draw of a segment sets the declaration it made on its first.
            TrackSegment segment = segments[0];
            foreach (Action draw in new Action[] { () => segment.Draw(track.effect, graphics),
                () => segment.DrawFull(track.effect, graphics), () => segment.DrawFence(track.Fenceeffect, graphics) })
            {
                draw();
                VertexDeclaration declaration = graphics.GraphicsDevice.VertexDeclaration;
                draw();
                Assert.Same(declaration, graphics.GraphicsDevice.VertexDeclaration);
            }
        }

        [Fact]
        public void DrawFenceDrawsTwoStripsOfTwoTrianglesForEachSegment()
        {
            track.DrawFence(graphics);

            // Two fence strips per segment with two triangles each give 4 primitives per segment.
            Assert.Equal(2 * segments.Count, graphics.GraphicsDevice.DrawCount);
            Assert.Equal(4 * segments.Count, graphics.GraphicsDevice.PrimitiveCount);
            Assert.Same(track.Fenceeffect, graphics.GraphicsDevice.LastEffect);
        }
    }
}
