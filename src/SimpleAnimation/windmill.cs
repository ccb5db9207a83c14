/*
 * Loads a windmill model and draws it at a settable position, scaled by 5, with its own
 * BasicEffects and default lighting. Load must run before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SimpleAnimation
{
    class windmill
    {
        Model Windmill;
        bool effectsReplaced;

        Vector3 position = new Vector3(0, 0, 0);
        float rotationSpeed = 1.0f / 30.0f;


        public Vector3 Position
        {
            get { return position;}
            set { position = value; }
        }


        public void Load(ContentManager content)
        {
            Windmill = content.Load<Model>("windmill");
            // Resetting the flag makes the next Draw replace the effects of the newly loaded
            // model.
            effectsReplaced = false;
        }

        public void Draw(Matrix world, Matrix view, Matrix projection, GraphicsDevice g)
        {
            Matrix[] transforms = new Matrix[Windmill.Bones.Count];
            // Absolute bone transforms place each mesh within the model before the shared world
            // transform is applied.
            Windmill.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in Windmill.Meshes)
            {
                for (int x = 0; x < mesh.MeshParts.Count && !effectsReplaced; x++)
                {
                    // Replaces every part's effect with a fresh BasicEffect on the first draw after
                    // Load, so any effects loaded with the model are discarded and lighting starts
                    // from defaults; later draws reuse them.
                    mesh.MeshParts[x].Effect = new BasicEffect(g, new EffectPool());
                }

                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * World();
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                }
                mesh.Draw();
            }
            effectsReplaced = true;
        }

        internal Matrix World()
        {
            // Scale comes first, so the translation is not multiplied by 5.
            return Matrix.CreateScale(5f)
                * Matrix.CreateTranslation(position);
        }
    }
}
