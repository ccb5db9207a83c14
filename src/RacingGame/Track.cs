/*
 * Builds a closed race track over a terrain and answers where a position lies on it. A fixed loop
 * of control points is scaled onto the terrain; their X and Z are given as fractions of its extent
 * and their Y as absolute heights. The loop is sampled along a Catmull-Rom curve, and each
 * consecutive pair of samples becomes a TrackSegment. Segments are then linked to their successors
 * so their planes and vertices exist. Height, normal and centre-line queries pick the current
 * segment and delegate to it, and drawing renders every segment's road and then its fences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GeometryObject;

namespace RacingGame
{
    class Track
    {
        /// <summary>
        /// Index into segments chosen by SetCurrentSegment; GetVectorFromCenterLine reads it
        /// without refreshing it.
        /// </summary>
        private int currentSegment;
        /// <summary>
        /// Sampling density of the spline: 10 points per 100 world units between control points.
        /// </summary>
        private int segmentsPer100Meters = 10;
        /// <summary>
        /// Passed to every segment, which places its edges this far either side of the centre line.
        /// </summary>
        private float trackWidth = 20.0f; //half-width

        private BasicEffect _effect;
        private BasicEffect _fenceeffect;

        private List<TrackSegment> segments = new List<TrackSegment>();
        private List<Vector3> points = new List<Vector3>();
        internal List<Vector3> inputpoints = new List<Vector3>();
        private TerrainPlane terrain;

        public BasicEffect effect
        {
            get { return _effect; }
            set { _effect = value; }
        }

        public BasicEffect Fenceeffect
        {
            get { return _fenceeffect; }
            set { _fenceeffect = value; }
        }

        public Track(TerrainPlane tp)
        {
            terrain = tp;
            // X and Z are fractions of the terrain extent and Y is an absolute height; the list is
            // treated as a closed loop.
            inputpoints.Add(new Vector3(.2f, 0, .2f));
            inputpoints.Add(new Vector3(.6f, 0, .3f));
            inputpoints.Add(new Vector3(.7f, 0, .25f));
            inputpoints.Add(new Vector3(.8f, 0, .2f));
            inputpoints.Add(new Vector3(.8f, 100f, .8f));
            inputpoints.Add(new Vector3(.2f, 200f, .6f));
            inputpoints.Add(new Vector3(.3f, 100f, .3f));
            inputpoints.Add(new Vector3(.5f, 100f, .5f));
            inputpoints.Add(new Vector3(.2f, 0, .8f));

            for (int i = 0; i < inputpoints.Count; ++i)
            {
                Vector3 s = terrain.Size;
                Vector3 point = inputpoints[i];
                point.X *= s.X;
                point.Z *= s.Z;
                // Shifting by half the size maps fractions 0..1 onto -Size/2..+Size/2, matching
                // the origin-centred terrain: with Size.X = 1024, 0.2 becomes 204.8 - 512 =
                // -307.2.
                point.X -= s.X / 2;
                point.Z -= s.Z / 2;
                inputpoints[i] = point;
            }

            // Order matters: BuildTrack turns the sampled points into segments, so the points must
            // exist first.
            GetTrackPoints();
            BuildTrack();

        }

        private void GetTrackPoints()
        {
            for (int i = 0; i < inputpoints.Count; ++i)
            {
                // Find 4 points for CatMul
                Vector3 before = inputpoints[i - 1 < 0 ? inputpoints.Count - 1 : i - 1];
                // Indices wrap both ways, so the last span curves back into the first point and
                // the loop closes smoothly.
                Vector3 start = inputpoints[i];
                Vector3 end = inputpoints[(i + 1) % inputpoints.Count];
                Vector3 after = inputpoints[(i + 2) % inputpoints.Count];

                float distance = Vector3.Distance(start, end);
                // Distance is measured in 3D, so height changes add samples; a span of 350 units
                // gives 10 * 3.5 = 35 samples, and even very short spans get one.
                int segments = (int)(segmentsPer100Meters * (distance / 100));

                if (segments <= 0)
                    segments = 1;

                // t runs from 0 up to but not including 1, since the span's end is the next span's
                // first sample.
                for (int j = 0; j < segments; ++j)
                {
                    Vector3 v = Vector3.CatmullRom(before, start, end, after, (float)j / segments);
                    points.Add(v);
                }
            }
        }

        public void Draw(GraphicsDeviceManager graphics)
        {
                foreach (TrackSegment segment in segments)
                {
                    segment.DrawFull(_effect, graphics);
                }
                DrawFence(graphics);
        }

        private void BuildTrack()
        {

            float banking_max = float.MinValue;
            float banking_min = float.MaxValue;

            for (int i = 0; i < points.Count; ++i)
            {
                // Each sample and its successor form one segment, wrapping so the last connects
                // back to the first; after supplies the direction of the following segment.
                Vector3 start = points[i];
                Vector3 end = points[(i + 1) % points.Count];
                Vector3 after = points[(i + 2) % points.Count];

                // Only samples strictly between a quarter and three quarters of the way round are
                // banked; the rest stay level.
                float banking;

                //very hard to calculate steep curves
                if ((i > points.Count * (1.0 / 4.0)) && ( i < points.Count * (3.0/4.0)))
                {
                    Vector3 forward = end - start;
                    Vector3 left = Vector3.Cross(Vector3.Up, after - end);
                    forward.Normalize();
                    left.Normalize();
                    // left is horizontal and perpendicular to the next segment's direction, so the
                    // dot product grows with how sharply the track turns; the factor 10*π/2
                    // reaches the π/4 clamp at a dot of about 0.05.
                    banking = 10.0f * MathHelper.PiOver2 * Vector3.Dot(forward, left);
                    banking = MathHelper.Clamp(banking, -MathHelper.PiOver4, MathHelper.PiOver4);

                    banking_min = MathHelper.Min(banking_min, banking);
                    banking_max = MathHelper.Max(banking_max, banking);
                }
                else
                {
                    banking = 0;
                }
                AddSegment(start, end, Vector3.Up, banking);
            }
            // Adjust needs the neighbour's corners, which its constructor may have raised, so it
            // runs only once every segment exists; the last links to the first to close the loop.
            // Height and PointIn rely on the planes Adjust builds.
            for (int i = 0; i < segments.Count - 1; ++i)
            {
                segments[i].Adjust(segments[i + 1]);
            }
            segments[segments.Count - 1].Adjust(segments[0]);
            currentSegment = 0;
        }

        private void AddSegment(Vector3 start, Vector3 end, Vector3 up, float bank)
        {
            TrackSegment segment = new TrackSegment(start, end, up, trackWidth, terrain, bank);
            segments.Add(segment);
        }

        internal float GetHeight(Vector3 pos)
        {
            // The segment must be refreshed first, since Height evaluates only that one segment's
            // road plane.
            SetCurrentSegment(pos);
            return segments[currentSegment].Height(pos);
        }

        /// <summary>
        /// Picks a segment the point is past the start of but not the next one's start, the one
        /// nearest its centre line where several match; if none match, the previous choice remains.
        /// </summary>
        internal void SetCurrentSegment(Vector3 pos)
        {
            // Reset on every call, so the previous choice survives only when no segment matches.
            float dist = float.MaxValue;


            for (int i = 0; i < segments.Count; ++i )
            {
                TrackSegment current = segments[i];
                TrackSegment next = segments[(i + 1) % segments.Count];

                // A point lies within segment i when it is on or past i's back plane but not yet
                // past the next segment's back plane.
                if (current.PointIn(pos) && !next.PointIn(pos) &&
                    current.DistFromCenterLine(pos) < dist)
                {
                    currentSegment = i;
                    dist = current.DistFromCenterLine(pos);
                }
            }
        }

        internal Vector3 GetNormal(Vector3 pos)
        {
            SetCurrentSegment(pos);
            // The segment's up vector is returned unchanged, so the normal changes in steps at
            // segment boundaries.
            return segments[currentSegment].up;
        }

        internal Vector3 GetVectorFromCenterLine(Vector3 pos)
        {
            // Uses whichever segment the last GetHeight, GetNormal or SetCurrentSegment call
            // selected.
            Vector3 unit = segments[currentSegment].GetVectorFromCenterLine(pos);
            // Within 15 units of the centre the result is zero. Beyond that, for example 18 units
            // out with width 20, overshoot is 18 - 15 = 3, and a vector of length 3 pointing back
            // towards the centre is returned.
            if (unit.Length() > (this.trackWidth - 5.0f))
            {
                float overshoot = unit.Length() - (trackWidth - 5.0f);
                unit.Normalize();
                unit = unit * overshoot;
                return unit;
            }
            else
                return new Vector3();
        }

        internal void DrawFence(GraphicsDeviceManager graphics)
        {
            foreach (TrackSegment segment in segments)
            {
                segment.DrawFence(_fenceeffect, graphics);
            }
        }
    }
}
