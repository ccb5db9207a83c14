// Stand-in for the renderer and device of XNA Framework 3.1: it draws nothing, but checks what it
// is asked to draw, as the device does, and counts it.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum PrimitiveType
    {
        LineList,
        TriangleList,
        TriangleStrip
    }

    public enum BufferUsage
    {
        None
    }

    /// <summary>
    /// With nothing rendered, no element's layout is read: the declarations only need to exist.
    /// </summary>
    public struct VertexElement
    {
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public const int SizeInBytes = 16;
        public static readonly VertexElement[] VertexElements = new VertexElement[2];
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public const int SizeInBytes = 32;
        public static readonly VertexElement[] VertexElements = new VertexElement[3];
    }

    /// <summary>
    /// Holds its size only: with nothing rendered, the data goes nowhere.
    /// </summary>
    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
            SizeInBytes = sizeInBytes;
        }

        public int SizeInBytes { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
        }
    }

    public class VertexStream
    {
        internal VertexBuffer Buffer;
        internal int Offset;
        internal int Stride;

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            Buffer = vertexBuffer;
            Offset = offsetInBytes;
            Stride = vertexStride;
        }
    }

    public class GraphicsDevice
    {
        internal Effect ActivePassEffect;

        internal GraphicsDevice()
        {
            Vertices = new VertexStream[] { new VertexStream() };
        }

        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStream[] Vertices { get; private set; }

        /// <summary>
        /// Primitives and draw calls since they were last set to 0, and the effect of the last draw.
        /// </summary>
        public int PrimitiveCount { get; set; }
        public int DrawCount { get; set; }
        public Effect LastEffect { get; private set; }

        public void Clear(Color color)
        {
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            VertexStream stream = Vertices[0];
            int vertices = stream.Buffer == null ? 0 : (stream.Buffer.SizeInBytes - stream.Offset) / stream.Stride;
            Draw(primitiveType, startVertex, primitiveCount, vertices);
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            Draw(primitiveType, vertexOffset, primitiveCount, vertexData.Length);
        }

        void Draw(PrimitiveType primitiveType, int first, int primitiveCount, int vertices)
        {
            if (ActivePassEffect == null)
                throw new InvalidOperationException("No effect pass has begun.");
            if (VertexDeclaration == null)
                throw new InvalidOperationException("No vertex declaration is set.");
            int needed = primitiveType == PrimitiveType.LineList ? 2 * primitiveCount
                : primitiveType == PrimitiveType.TriangleList ? 3 * primitiveCount
                : primitiveCount + 2;
            if (first + needed > vertices)
                throw new InvalidOperationException("The draw reads past the end of its vertices.");
            PrimitiveCount += primitiveCount;
            DrawCount++;
            LastEffect = ActivePassEffect;
        }
    }

    public class EffectPool
    {
    }

    public class Effect
    {
        public Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            CurrentTechnique = new EffectTechnique(this);
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public EffectTechnique CurrentTechnique { get; private set; }

        /// <summary>
        /// Begin and End do nothing here, so drawing works whether or not they are called; in XNA,
        /// Begin sets up the current technique's state before its passes run.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique(Effect effect)
        {
            Passes = new EffectPass[] { new EffectPass(effect) };
        }

        public EffectPass[] Passes { get; private set; }
    }

    public class EffectPass
    {
        Effect effect;

        internal EffectPass(Effect effect)
        {
            this.effect = effect;
        }

        public void Begin()
        {
            effect.GraphicsDevice.ActivePassEffect = effect;
        }

        public void End()
        {
            effect.GraphicsDevice.ActivePassEffect = null;
        }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice graphicsDevice, EffectPool effectPool) : base(graphicsDevice)
        {
            World = View = Projection = Matrix.Identity;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        /// <summary>
        /// Does nothing here; XNA's turns on lighting with its standard set of three directional
        /// lights.
        /// </summary>
        public void EnableDefaultLighting()
        {
        }
    }

    public class Texture2D
    {
        Color[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new Color[width * height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void GetData<T>(T[] data) where T : struct
        {
            Array.Copy(pixels, data, data.Length);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            Array.Copy(data, pixels, pixels.Length);
        }
    }
}
