using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GeometryObject;
using Xunit;

namespace RacingGame
{
    public class TerrainPlaneTests
    {
        [Fact]
        public void TerrainDrawsItsGridAndGivesTheMeanOfTheFourSurroundingHeights()
        {
            GraphicsDeviceManager graphics = Scene.Graphics();
            TerrainPlane terrain = Scene.Terrain(graphics.GraphicsDevice, 4, (i, j) => 10 * i + j);

            terrain.Draw(graphics.GraphicsDevice);
            VertexDeclaration declaration = graphics.GraphicsDevice.VertexDeclaration;
            terrain.Draw(graphics.GraphicsDevice);

            Assert.Same(declaration, graphics.GraphicsDevice.VertexDeclaration);
            Assert.Equal(2 * 3 * 3 * 2, graphics.GraphicsDevice.PrimitiveCount);
            Assert.Equal(new Vector3(40, 0, 40), terrain.Size);
            // Vertex (i, j) stands at x = 10 * (i - 1.5), z = 10 * (j - 1.5); (1, 2) and its cell.
            Assert.Equal((12 + 22 + 13 + 23) / 4.0f, terrain.GetHeight(new Vector3(-4, 0, 6)));
            // At the last vertex, the three neighbours outside the grid count as 0.
            Assert.Equal(33 / 4.0f, terrain.GetHeight(new Vector3(16, 0, 16)));
            Assert.Equal(0, terrain.GetHeight(new Vector3(1000, 0, 1000)));
        }

        [Fact]
        public void NormalIsUpOnFlatGroundAndOutsideAndLeansAwayFromASlope()
        {
            GraphicsDeviceManager graphics = Scene.Graphics();
            TerrainPlane flat = Scene.Terrain(graphics.GraphicsDevice, 4, (i, j) => 50);
            Assert.Equal(Vector3.Up, flat.GetNormal(0, 0));

            // Rising 10 a row, as far as the rows are apart: 45 degrees, leaning towards -x.
            TerrainPlane slope = Scene.Terrain(graphics.GraphicsDevice, 4, (i, j) => 10 * i);
            Vector3 normal = slope.GetNormal(0, 0);
            Assert.Equal(-0.7071f, normal.X, 3);
            Assert.Equal(0.7071f, normal.Y, 3);
            Assert.Equal(0, normal.Z, 3);
            Assert.Equal(Vector3.Up, slope.GetNormal(1000, 0));
        }
    }
}
