/*
 * Builds a drawable terrain mesh from a square greyscale heightmap and answers height and normal
 * queries against it. The constructor reads the red channel of each pixel into a height grid. It
 * then works out a per-vertex normal from the four neighbouring heights, and expands every grid
 * cell into two triangles in a vertex buffer on the graphics device. Grid indices map to world X
 * and Z by the per-pixel spacing, centred on the origin, and GetHeight and GetNormal invert that
 * same mapping. An effect must be assigned before Draw is called.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GeometryObject
{
    class TerrainPlane
    {
        /// <summary>
        /// Set in the constructor: two triangles per grid cell, and three vertices per triangle
        /// with no sharing between triangles.
        /// </summary>
        int numVert;
        int numTri;

        /// <summary>
        /// World spacing between neighbouring heightmap pixels along X and Z, taken from the
        /// constructor's physx and physy.
        /// </summary>
        int world_x;
        int world_z;
        /// <summary>
        /// Static, so shared by every instance; each constructor overwrites it with its heightmap's
        /// width, and every query reads it.
        /// </summary>
        static int size = 25;
        int size_x;
        int size_z;
        /// <summary>
        /// Scales height differences only in the normal calculation; vertex positions use the raw
        /// heights.
        /// </summary>
        float verticalScale = 1.0f;

        float[,] height;
        Vector3[,] normals;

        private Effect _effect;

        VertexPositionNormalTexture[] planeVertices;
        VertexBuffer vertexBuffer;
        VertexDeclaration vertexDeclaration;

        /// <summary>
        /// World extent: spacing times pixel count on each axis, with zero height.
        /// </summary>
        public Vector3 Size
        {
            get
            {
                return new Vector3(size_x, 0, size_z);
            }
        }
        public Effect effect
        {
            get { return _effect; }
            set { _effect = value; }
        }


        public void Draw(GraphicsDevice g)
        {
            // The declaration is created on the first draw and reused after that.
            if (vertexDeclaration == null)
                vertexDeclaration = new VertexDeclaration(g, VertexPositionNormalTexture.VertexElements);
            g.VertexDeclaration = vertexDeclaration;
            _effect.Begin();
            foreach (EffectPass effectPass in _effect.CurrentTechnique.Passes)
            {
                effectPass.Begin();
                g.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                // One draw per effect pass covers the whole non-indexed triangle list.
                g.DrawPrimitives(PrimitiveType.TriangleList, 0, numTri);
                effectPass.End();
            }
            _effect.End();
        }

        /// <summary>
        /// Creates a new plane from a heightmap, scaled by physx and physy per pixel.
        /// </summary>
        public TerrainPlane(GraphicsDevice g, Texture2D heightmap, int physx, int physy)
        {
            world_x = physx;
            world_z = physy;
            int i;
            // The heightmap is treated as square: its width alone sets both grid dimensions and
            // the pixel array length.
            size = heightmap.Width;
            normals = new Vector3[size, size];
            height = new float[size, size];
            Color[] data = new Color[size * size];
            heightmap.GetData(data);

            size_x = world_x * size;
            size_z = world_z * size;
            // Row i of the image becomes grid index i along X and column j along Z; each height is
            // the pixel's red channel, 0 to 255.
            for (i = 0; i < size; i++)
                for (int j = 0; j < size; j++)
                    height[i, j] = data[i * size + j].R;

            for (i = 0; i < size; i++)
                for (int j = 0; j < size; j++)
                {
                    // u, v, U and V point one grid step towards the -Z, -X, +Z and +X neighbours;
                    // where a neighbour is off the grid, that vector stays flat.
                    Vector3 U, V, u, v;
                    
                    u = new Vector3(0, 0, -world_z);
                    v = new Vector3(-world_x, 0, 0);

                    U = new Vector3(0, 0, world_z);
                    V = new Vector3(world_x, 0, 0);

                    if (j > 0)
                        u.Y = (height[i, j - 1] - height[i, j]) * verticalScale;
                    if (i > 0)
                        v.Y = (height[i - 1, j] - height[i, j]) * verticalScale;

                    if (j < size - 1)
                        U.Y = (height[i, j + 1] - height[i, j]) * verticalScale;
                    if (i < size - 1)
                        V.Y = (height[i+1, j] - height[i, j]) * verticalScale;

                    // Crossing consecutive edge vectors gives the upward normals of the four
                    // quadrants around the point; on flat ground Cross(u, v) is (0,
                    // world_x*world_z, 0), and all four normalise to (0,1,0).
                    Vector3 a = Vector3.Cross(u, v);
                    Vector3 b = Vector3.Cross(v, U);
                    Vector3 c = Vector3.Cross(U, V);
                    Vector3 d = Vector3.Cross(V, u);

                    a.Normalize(); b.Normalize(); d.Normalize(); c.Normalize();

                    // The four unit normals are averaged and renormalised, so each quadrant counts
                    // equally whatever its slope.
                    normals[i, j] = (a + d + b + c) / 4.0f;
                    normals[i, j].Normalize();
                }
            // For a 256-pixel heightmap: 255*255*2 = 130050 triangles and 390150 vertices.
            numTri = (size - 1) * (size - 1) * 2;
            numVert = numTri * 3;

            planeVertices = new VertexPositionNormalTexture[numVert];
            int l = 0;
            for (i = 0; i < size-1; i++)
                for (int j = 0; j < size-1; j++)
                {
                    // Each cell yields triangles (i,j),(i+1,j),(i,j+1) and
                    // (i+1,j+1),(i,j+1),(i+1,j); shared corners are written again rather than
                    // indexed.
                    planeVertices[l++] = PlaneVertex(i, j, size);
                    planeVertices[l++] = PlaneVertex(i + 1, j, size);
                    planeVertices[l++] = PlaneVertex(i, j + 1, size);
                    planeVertices[l++] = PlaneVertex(i+1, j+1, size);
                    planeVertices[l++] = PlaneVertex(i, j+1, size);
                    planeVertices[l++] = PlaneVertex(i+1, j, size);
                }
            vertexBuffer = new VertexBuffer(g, VertexPositionNormalTexture.SizeInBytes * planeVertices.Length, BufferUsage.None);
            vertexBuffer.SetData<VertexPositionNormalTexture>(planeVertices);
          }

        /// <summary>
        /// Returns a VertexPositionNormalTexture that corresponds to a pixel in heightmap 
        /// </summary>
        /// <param name="i"> row index in the heightmap</param>
        /// <param name="j"> column index in the heightmap</param>
        /// <param name="size"> height and width of heightmap </param>
        /// <returns> VertexPositionNormalTexture corresponding to index[i,j]</returns>
        VertexPositionNormalTexture PlaneVertex(int i, int j, int size)
        {
            // Half the grid span in cells, which centres the mesh on the origin: with size 256 it
            // is 127.5, so index 0 maps to -127.5 spacings and index 255 to +127.5. The same value
            // centres Z, which relies on the grid being square.
            float world_half_x = (size - 1) / 2.0f;

            return new VertexPositionNormalTexture()
            {
                Normal = normals[i, j],
                Position = new Vector3(world_x * (i-world_half_x), height[i, j], world_z * (j-world_half_x)),
                TextureCoordinate = new Vector2((float)j / size, (float)i / size)
            };
        }

        

        internal float GetHeight(Vector3 pos)
        {
            float world_half_x = (size - 1) / 2.0f;

            // Inverse of the PlaneVertex mapping: with spacing 4 and size 256, pos.X = 0 gives x =
            // 127.5 and cell index 127.
            float x = pos.X / world_x + world_half_x;
            float z = pos.Z / world_z + world_half_x;

            // The cast truncates towards zero, so fractions between -1 and 0 also land in cell 0.
            int x_pos = (int)x;
            int z_pos = (int)z;

            float p00 = GetVertexHeight(x_pos, z_pos);
            float p01 = GetVertexHeight(x_pos, z_pos + 1);
            float p10 = GetVertexHeight(x_pos + 1, z_pos);
            float p11 = GetVertexHeight(x_pos + 1, z_pos + 1);

            // Returns the plain mean of the cell's four corner heights, so the result is the same
            // anywhere within one cell; corners off the grid count as 0.
            return (p00+p10+p01+p11)/4;
        }
        float GetVertexHeight(int x_pos, int z_pos)
        {
            // Indices outside the grid read as height 0 instead of throwing.
            if (z_pos >= size || x_pos >= size || z_pos < 0 || x_pos < 0)
                return 0.0f;

            return height[x_pos, z_pos];
        }

        private float GetVertexDist(float a, float b)
        {
            return (float)Math.Sqrt((a * a) + (b * b));
        }

        internal Vector3 GetNormal(float x, float z)
        {
            float world_half_x = (size - 1) / 2.0f;

            // Same world-to-grid mapping as GetHeight; the normal of the cell's lower-index corner
            // is returned as stored, without interpolation.
            int x_pos = (int)(x / world_x + world_half_x);
            int z_pos = (int)(z / world_z + world_half_x);

            if (z_pos >= size || x_pos >= size || z_pos < 0 || x_pos < 0)
                return Vector3.Up;

            return normals[x_pos, z_pos];
        }
    }
}
