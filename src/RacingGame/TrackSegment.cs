/*
 * Represents one straight, possibly banked, piece of road between two track samples. The
 * constructor builds a frame from the direction of travel, the given up vector and a bank angle.
 * It places the back corners half the width either side and lifts the piece above the terrain.
 * Adjust must then be called with the following segment: it takes that segment's back corners as
 * its own front corners. It also builds the planes and vertex arrays that PointIn, Height and the
 * draw methods use. Queries treat the road as an unbounded plane through the segment's start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GeometryObject;

namespace RacingGame
{
    class TrackSegment
    {
        /// <summary>
        /// Frame of the segment: position is its start on the centre line, right and up are unit
        /// length, and Adjust overwrites forward and up.
        /// </summary>
        public Vector3 position;
        public Vector3 forward;
        public Vector3 right;
        public Vector3 up;

        private float width = 0;

        /// <summary>
        /// Back corners are set in the constructor; front corners are copied from the next segment
        /// in Adjust, so neighbouring quads share edges.
        /// </summary>
        private Vector3 back_left;
        private Vector3 back_right;
        private Vector3 front_left;
        private Vector3 front_right;

        /// <summary>
        /// road is the driving surface, back passes through the start facing forward, and middle
        /// contains the centre line with normal right.
        /// </summary>
        private Plane road;
        private Plane back;
        private Plane middle;

        private VertexDeclaration vertexDeclaration;
        private VertexDeclaration roadVertexDeclaration;
        private VertexDeclaration fenceVertexDeclaration;
        /// <summary>
        /// Endpoints of three axis lines, drawn by Draw.
        /// </summary>
        private VertexPositionColor[] vertices = new VertexPositionColor[6];
        private VertexPositionNormalTexture[] roadVertices = new VertexPositionNormalTexture[4];

        private VertexPositionNormalTexture[] leftFenceVertices = new VertexPositionNormalTexture[4];
        private VertexPositionNormalTexture[] rightFenceVertices = new VertexPositionNormalTexture[4];

        /// <summary>
        /// Fence height, measured along up.
        /// </summary>
        private float fenceheight = 3;

        public TrackSegment(Vector3 start,
            Vector3 end,
            Vector3 u,
            float w,
            TerrainPlane terrain,
            float angle)
        {
            forward = end - start;
            forward.Normalize();
            // Cross(forward, u) gives the right-hand direction before banking.
            right = Vector3.Cross(forward, u);
            right.Normalize();
            // Rotating right about forward by the bank angle tilts the road; up is rebuilt from
            // the tilted right so it stays perpendicular to both.
            Matrix rot = Matrix.CreateFromAxisAngle(forward, angle);
            right = Vector3.Transform(right, rot);
            up = Vector3.Cross(right, forward);
            up.Normalize();

            position = start;
            width = w;

            back_left = position + right * -width;
            back_right = position + right * width;

            float height_offset = 5.0f;
            // For each back corner: its height above the terrain minus a 5-unit clearance; the
            // lower corner decides.
            float lowest = MathHelper.Min(back_right.Y - (terrain.GetHeight(back_right) + height_offset), back_left.Y -(terrain.GetHeight(back_left) + height_offset));
            
            // If either corner is closer than 5 units, the start and both back corners rise
            // together. A corner at Y 10 over terrain 12 gives 10 - 17 = -7, so everything rises 7
            // and that corner ends at 17.
            if (lowest < 0.0f)
            {
                height_offset = Math.Abs(lowest);
                back_left.Y += height_offset;
                position.Y += height_offset;
                back_right.Y += height_offset;
            }
        }

        internal void Adjust(TrackSegment s)
        {
            front_left = s.back_left;
            front_right = s.back_right;

            // Recalculate
            forward = s.position - position;
            // forward is recomputed from the lifted start positions, so it includes slope; right
            // keeps its banked value from the constructor.
            forward.Normalize();
            up = Vector3.Cross(right, forward);
            up.Normalize();

            // Plane(n, -Dot(n, p)) passes through p: Dot(n, x) + D is zero there and positive on
            // the side n points to. All three planes pass through position.
            float d = -Vector3.Dot(up, position);
            road = new Plane(up, d);

            d = -Vector3.Dot(forward, position);
            back = new Plane(forward, d);

            d = -Vector3.Dot(right, position);
            middle = new Plane(right, d);

            // Three axis lines of length width from position: forward white, right blue, up green.
            vertices[0].Position = position;
            vertices[0].Color = Color.White;
            vertices[1].Position = position + forward * width;
            vertices[1].Color = Color.White;
            vertices[2].Position = position;
            vertices[2].Color = Color.Blue;
            vertices[3].Position = position + right * width;
            vertices[3].Color = Color.Blue;
            vertices[4].Position = position;
            vertices[4].Color = Color.Green;
            vertices[5].Position = position + up * width;
            vertices[5].Color = Color.Green;

            // The order back-right, back-left, front-right, front-left makes a two-triangle strip;
            // U runs 0 to 1 from back to front, V from right to left.
            roadVertices[0].Position = back_right;
            roadVertices[0].TextureCoordinate = new Vector2(0, 0);
            roadVertices[0].Normal = up;

            roadVertices[1].Position = back_left;
            roadVertices[1].TextureCoordinate = new Vector2(0, 1);
            roadVertices[1].Normal = up;

            roadVertices[2].Position = front_right;
            roadVertices[2].TextureCoordinate = new Vector2(1, 0);
            roadVertices[2].Normal = up;

            roadVertices[3].Position = front_left;
            roadVertices[3].TextureCoordinate = new Vector2(1, 1);
            roadVertices[3].Normal = up;

            // Each fence is a vertical quad fenceheight tall along up, facing outward: -right on
            // the left side, right on the right.
            leftFenceVertices[0].Position = front_left;
            leftFenceVertices[0].TextureCoordinate = new Vector2(0, 0);
            leftFenceVertices[0].Normal = -right;

            leftFenceVertices[1].Position = front_left + up * fenceheight;
            leftFenceVertices[1].TextureCoordinate = new Vector2(0, 1);
            leftFenceVertices[1].Normal = -right;

            leftFenceVertices[2].Position = back_left;
            leftFenceVertices[2].TextureCoordinate = new Vector2(1, 0);
            leftFenceVertices[2].Normal = -right;

            leftFenceVertices[3].Position = back_left + up * fenceheight;
            leftFenceVertices[3].TextureCoordinate = new Vector2(1, 1);
            leftFenceVertices[3].Normal = -right;

            rightFenceVertices[0].Position = front_right;
            rightFenceVertices[0].TextureCoordinate = new Vector2(0, 0);
            rightFenceVertices[0].Normal = right;

            rightFenceVertices[1].Position = front_right + up * fenceheight;
            rightFenceVertices[1].TextureCoordinate = new Vector2(0, 1);
            rightFenceVertices[1].Normal = right;

            rightFenceVertices[2].Position = back_right;
            rightFenceVertices[2].TextureCoordinate = new Vector2(1, 0);
            rightFenceVertices[2].Normal = right;

            rightFenceVertices[3].Position = back_right + up * fenceheight;
            rightFenceVertices[3].TextureCoordinate = new Vector2(1, 1);
            rightFenceVertices[3].Normal = right;
        }

        public void Draw(Effect effect, GraphicsDeviceManager graphics)
        {
            // Created on first use and reused after that.
            if (vertexDeclaration == null)
                vertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice,
                    VertexPositionColor.VertexElements);

            graphics.GraphicsDevice.VertexDeclaration = vertexDeclaration;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            // Three line primitives from six vertices: the axis lines built in Adjust.
            graphics.GraphicsDevice.DrawUserPrimitives(
                PrimitiveType.LineList,
                vertices,
                0,
                3);
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        internal bool PointIn(Vector3 point)
        {
            // True when the point is on or in front of the back plane, at or past this segment's
            // start along forward; points beyond its end also pass.
            return back.DotCoordinate(point) >= 0;
        }

        internal float Height(Vector3 point)
        {
            // Ax + By + Cz + D = 0;
            float d = road.D,
                    x = point.X,
			        z = point.Z;
            Vector3 v = road.Normal;
            float A = v.X, B = v.Y, C = v.Z;
            // Solves the plane equation for y at the given x and z; a level road with up (0,1,0)
            // through height 10 has D = -10 and returns 10 everywhere. If up.Y is zero, the
            // division gives infinity or NaN.
            return (-d-A*x-C*z)/B;
        }

        internal float DistFromCenterPlane(Vector3 pos)
        {
            // Since right is unit length, this is the unsigned distance to the plane holding the
            // centre line and up.
            return Math.Abs(middle.DotCoordinate(pos));
        }

        internal float DistFromCenterLine(Vector3 pos)
        {
            Vector3 unit = forward;
            unit.Normalize();
            Vector3 v = pos - position;
            // Subtracts the component along forward, leaving the perpendicular offset: forward
            // (1,0,0) and offset (3,0,4) give 4. The line is treated as unbounded.
            return (v - Vector3.Dot(v, unit) * unit).Length();
        }

        internal void DrawFull(BasicEffect effect, GraphicsDeviceManager graphics)
        {
            // Created on first use and reused after that.
            if (roadVertexDeclaration == null)
                roadVertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice,
                    VertexPositionNormalTexture.VertexElements);

            graphics.GraphicsDevice.VertexDeclaration = roadVertexDeclaration;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            graphics.GraphicsDevice.DrawUserPrimitives(
                PrimitiveType.TriangleStrip,
                roadVertices,
                0,
                2);
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        /// <summary>
        /// Returns the vector from pos to its projection on the centre line, pointing back towards
        /// the centre. The cosine and length steps reduce to Dot(offset, unit)/|unit|² times unit.
        /// </summary>
        internal Vector3 GetVectorFromCenterLine(Vector3 pos)
        {
            Vector3 offset = pos - this.position;
            Vector3 unit = forward;
            // If pos equals position, offset has zero length and the cosine is 0/0, which makes
            // the result NaN.
            float cosine = (Vector3.Dot(offset, unit)) / (offset.Length() * unit.Length());
            float dist = offset.Length() * cosine;
            float proportion = dist / unit.Length();
            unit = unit * proportion;
            Vector3 p = this.position + unit;
            return p - pos;
        }

        internal void DrawFence(Effect effect, GraphicsDeviceManager graphics)
        {
            if (fenceVertexDeclaration == null)
                fenceVertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice,
                    VertexPositionNormalTexture.VertexElements);

            graphics.GraphicsDevice.VertexDeclaration = fenceVertexDeclaration;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            // Both fences share one effect pass; each is a two-triangle strip.
            graphics.GraphicsDevice.DrawUserPrimitives(
                PrimitiveType.TriangleStrip,
                leftFenceVertices,
                0,
                2);
            graphics.GraphicsDevice.DrawUserPrimitives(
                PrimitiveType.TriangleStrip,
                rightFenceVertices,
                0,
                2);
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }
    }
}
