// Stand-in for the content pipeline of XNA Framework 3.1: textures come from PNG files and models
// from Wavefront OBJ files under the content root, beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        public string RootDirectory { get; set; }

        /// <summary>
        /// Loads a Texture2D from name.png, or a Model from name.obj.
        /// </summary>
        public T Load<T>(string assetName)
        {
            // Each call builds the asset anew from name.png or name.obj, and a missing file throws
            // the file system's own exception. XNA's ContentManager reads compiled .xnb files,
            // throws ContentLoadException for missing assets and returns the cached instance when
            // a name is loaded again.
            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName);
            if (typeof(T) == typeof(Texture2D))
                return (T)(object)LoadTexture(path + ".png");
            // Every type other than Texture2D is built as a Model, so asking for any other type
            // fails here with an invalid cast.
            return (T)(object)LoadModel(path + ".obj");
        }

        static Texture2D LoadTexture(string path)
        {
            ImageResult image;
            using (Stream stream = File.OpenRead(path))
                image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            Color[] pixels = new Color[image.Width * image.Height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2], image.Data[4 * i + 3]);
            Texture2D texture = new Texture2D(null, image.Width, image.Height);
            texture.SetData(pixels);
            return texture;
        }

        /// <summary>
        /// Each 'o' line starts a mesh of one part under the root bone; faces with more than three
        /// corners are split into a fan of triangles.
        /// </summary>
        static Model LoadModel(string path)
        {
            Model model = new Model();
            List<Vector3> positions = new List<Vector3>();
            List<VertexPositionNormalTexture> part = null;
            foreach (string line in File.ReadLines(path).Append("o"))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "o" || (words[0] == "f" && part == null))
                {
                    if (part != null)
                        model.Meshes.Add(new ModelMesh(model.Bones[0], part.ToArray()));
                    part = new List<VertexPositionNormalTexture>();
                }
                if (words[0] == "v")
                    positions.Add(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
                if (words[0] == "f")
                    for (int k = 3; k < words.Length; k++)
                        foreach (string corner in new[] { words[1], words[k - 1], words[k] })
                            part.Add(new VertexPositionNormalTexture()
                            {
                                Position = positions[int.Parse(corner.Split('/')[0]) - 1]
                            });
            }
            return model;
        }

        static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        internal Model()
        {
            Bones = new List<ModelBone> { new ModelBone() };
            Meshes = new List<ModelMesh>();
        }

        public List<ModelBone> Bones { get; private set; }
        public List<ModelMesh> Meshes { get; private set; }

        /// <summary>
        /// Every bone stands under the root, so its absolute transform is its own.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
                destinationBoneTransforms[i] = Bones[i].Transform;
        }
    }

    public class ModelBone
    {
        internal ModelBone()
        {
            Transform = Matrix.Identity;
        }

        public int Index { get; private set; }
        public Matrix Transform { get; private set; }
    }

    public class ModelMesh
    {
        internal ModelMesh(ModelBone parentBone, VertexPositionNormalTexture[] vertices)
        {
            ParentBone = parentBone;
            MeshParts = new List<ModelMeshPart> { new ModelMeshPart(vertices) };
        }

        public ModelBone ParentBone { get; private set; }
        public List<ModelMeshPart> MeshParts { get; private set; }

        public IEnumerable<Effect> Effects
        {
            get { return MeshParts.Select(part => part.Effect); }
        }

        /// <summary>
        /// Draws each part as a triangle list with its own effect.
        /// </summary>
        public void Draw()
        {
            foreach (ModelMeshPart part in MeshParts)
            {
                GraphicsDevice g = part.Effect.GraphicsDevice;
                g.VertexDeclaration = part.VertexDeclaration;
                part.Effect.Begin();
                foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    g.DrawUserPrimitives(PrimitiveType.TriangleList, part.Vertices, 0, part.Vertices.Length / 3);
                    pass.End();
                }
                part.Effect.End();
            }
        }
    }

    public class ModelMeshPart
    {
        internal VertexPositionNormalTexture[] Vertices;
        internal VertexDeclaration VertexDeclaration = new VertexDeclaration(null, VertexPositionNormalTexture.VertexElements);

        internal ModelMeshPart(VertexPositionNormalTexture[] vertices)
        {
            Vertices = vertices;
        }

        /// <summary>
        /// Stays null until the caller sets it; a model built by XNA's default model processor
        /// comes with a BasicEffect on each part.
        /// </summary>
        public Effect Effect { get; set; }
    }
}
