/*
 * Loads a stage: the drawn model (stageN_nm), the ground model (stageNcol) whose triangles
 * HeightCheck tests, and the shadow model; then places the stage's enemies, boss, barrels and
 * decorations from the layout table. HeightCheck drops a vertical ray from y = 1000 onto the
 * ground and gives 1000 and the up vector where no ground is under the point.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gauntlet
{
    class MapManage
    {
        // Bosses left on the stage; Boss2 and Boss3 count it down and clear the stage at zero.
        public static int boss_num;
        // The ground's triangles in world space, three corners each.
        static Vector3[] ground;

        Model model;
        Matrix[] bones;

        static readonly string[] names = { "", "Thug", "Punk", "Biker", "Brute", "Boss", "Big Boss" };

        // One row per map of (kind, x, z): kinds 1-4 are Enemy1-Enemy4, 5 Boss2, 6 Boss3, 7 a barrel,
        // 8 a smoke emitter, 9 a water emitter with a bubble, 10 an animated statue.
        static readonly float[][] layout =
        {
            null,
            new float[] { 1,5,-4, 2,-6,3, 1,-3,-9, 3,-15,12, 1,18,-14, 2,-20,-16, 4,22,18, 5,0,22,
                7,3,4, 7,-8,-2, 7,14,0, 8,-10,8, 9,6,-12, 10,10,10 },
            new float[] { 2,-5,5, 1,6,-3, 4,2,-10, 3,-18,-8, 2,20,-18, 1,-14,20, 4,24,4, 6,-22,0,
                7,-4,-6, 7,7,4, 7,-12,-2, 8,12,-8, 9,-8,14, 10,10,10 },
            new float[] { 3,6,5, 1,-5,-5, 2,-9,4, 4,15,-15, 3,-20,14, 1,-22,-18, 2,25,-5, 5,18,20,
                7,4,-4, 7,-2,9, 7,5,-10, 8,-15,-5, 9,15,5, 10,10,10 },
            new float[] { 4,-6,-4, 2,5,7, 1,8,-6, 3,-16,16, 4,21,-12, 2,-24,-6, 1,12,24, 6,-20,-22,
                7,2,-5, 7,-9,1, 7,16,4, 8,6,-15, 9,-12,10, 10,10,10 },
            new float[] { 1,4,6, 3,-7,2, 4,-2,-8, 2,19,-19, 1,-17,-15, 3,24,10, 4,-20,22, 5,-2,25,
                7,-4,4, 7,9,-2, 7,-13,-9, 8,18,0, 9,-16,0, 10,10,10 },
            new float[] { 2,-4,-6, 4,7,-2, 3,-8,6, 1,16,-18, 2,-21,12, 4,23,16, 1,-19,-20, 6,22,-22,
                7,3,-4, 7,-6,-1, 7,4,15, 8,-10,-14, 9,14,-6, 10,10,10 },
        };

        public MapManage(int map)
        {
            model = Program.game.Content.Load<Model>("fbx\\stage" + map + "_nm");
            Program.game.Content.Load<Model>("fbx\\stage" + map + "shadow");
            ground = Triangles(Program.game.Content.Load<Model>("fbx\\stage" + map + "col"));
            bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["LightColor"].SetValue(MyGame.lightColor);
                    effect.Parameters["AmbientLightColor"].SetValue(MyGame.ambientLightColor);
                    effect.Parameters["Shininess"].SetValue(MyGame.shininess);
                    effect.Parameters["SpecularPower"].SetValue(MyGame.specularPower);
                    effect.Parameters["RimPower"].SetValue(0.5f);
                }
            }

            // The previous stage's emitters would otherwise keep running.
            PEmitterManage.DeleteAll();
            boss_num = 0;
            float[] row = layout[map];
            for (int i = 0; i < row.Length; i += 3)
            {
                Vector3 normal;
                Vector3 pos = new Vector3(row[i + 1], 0, row[i + 2]);
                pos.Y = HeightCheck(pos, out normal);
                // Enemies surround the hero at id * 10 degrees, so ids five apart spread them out.
                int id = i / 3 * 5;
                int kind = (int)row[i];
                switch (kind)
                {
                    case 1: new Enemy1(names[kind], pos, id); break;
                    case 2: new Enemy2(names[kind], pos, id); break;
                    case 3: new Enemy3(names[kind], pos, id); break;
                    case 4: new Enemy4(names[kind], pos, id); break;
                    case 5: new Boss2(names[kind], pos, id); boss_num++; break;
                    case 6: new Boss3(names[kind], pos, id); boss_num++; break;
                    case 7: new Taru(pos); break;
                    case 8: new ParticleEmitter(ParticleEmitter.EMITTER_TYPE.SMOKE, pos); break;
                    case 9:
                        new ParticleEmitter(ParticleEmitter.EMITTER_TYPE.WATER, pos);
                        new Bubble(pos + new Vector3(0, 1, 0));
                        break;
                    case 10: new AnmFigure(pos, "fbx\\boss0"); break;
                }
            }
        }

        // Reads every triangle of the model from its vertex and index buffers, moved by its bones.
        static Vector3[] Triangles(Model col)
        {
            Matrix[] transforms = new Matrix[col.Bones.Count];
            col.CopyAbsoluteBoneTransformsTo(transforms);
            List<Vector3> tris = new List<Vector3>();
            foreach (ModelMesh mesh in col.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Positions are the first element of each vertex.
                    Vector3[] v = new Vector3[part.VertexBuffer.VertexCount];
                    part.VertexBuffer.GetData(0, v, 0, v.Length, part.VertexBuffer.VertexDeclaration.VertexStride);
                    int[] index = new int[part.IndexBuffer.IndexCount];
                    if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                    {
                        ushort[] s = new ushort[index.Length];
                        part.IndexBuffer.GetData(s);
                        index = Array.ConvertAll(s, x => (int)x);
                    }
                    else
                    {
                        part.IndexBuffer.GetData(index);
                    }
                    for (int k = part.StartIndex; k < part.StartIndex + part.PrimitiveCount * 3; k++)
                    {
                        tris.Add(Vector3.Transform(v[part.VertexOffset + index[k]], transforms[mesh.ParentBone.Index]));
                    }
                }
            }
            return tris.ToArray();
        }

        // Height of the highest ground triangle under (pos.X, pos.Z) and its upward normal.
        public static float HeightCheck(Vector3 pos, out Vector3 normal)
        {
            const float eps = 1e-4f; // keeps points on a shared edge from falling through
            float height = 1000f;
            bool hit = false;
            normal = Vector3.Up;
            for (int i = 0; i < ground.Length; i += 3)
            {
                Vector3 a = ground[i], b = ground[i + 1], c = ground[i + 2];
                float d = (b.X - a.X) * (c.Z - a.Z) - (c.X - a.X) * (b.Z - a.Z);
                if (d == 0)
                {
                    continue; // a vertical face
                }
                // Barycentric weights of a and b in the XZ plane.
                float u = ((b.X - pos.X) * (c.Z - pos.Z) - (c.X - pos.X) * (b.Z - pos.Z)) / d;
                float v = ((c.X - pos.X) * (a.Z - pos.Z) - (a.X - pos.X) * (c.Z - pos.Z)) / d;
                float h = u * a.Y + v * b.Y + (1 - u - v) * c.Y;
                if (u < -eps || v < -eps || u + v > 1 + eps || h > 1000f || (hit && h <= height))
                {
                    continue;
                }
                hit = true;
                height = h;
                normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
                if (normal.Y < 0)
                {
                    normal = -normal;
                }
            }
            return height;
        }

        // Draws the stage the way Taru draws an intact barrel.
        public void ConstDraw()
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["NormalMappingWithRim"];
                    effect.Parameters["U_Offset"].SetValue(0);
                    effect.Parameters["Interest"].SetValue(MainGame.Hero.pos);
                    effect.Parameters["World"].SetValue(bones[mesh.ParentBone.Index]);
                    effect.Parameters["View"].SetValue(MyGame.view);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);
                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                    effect.Parameters["CameraPosition"].SetValue(MyGame.cameraPos);
                    effect.Parameters["ShadowMap1"].SetValue(MyGame.ShadowTargets[0]);
                    effect.Parameters["ShadowMap2"].SetValue(MyGame.ShadowTargets[1]);
                    effect.Parameters["ShadowMap3"].SetValue(MyGame.ShadowTargets[2]);
                    effect.Parameters["ShadowView"].SetValue(MyGame.ShadowView);
                    effect.Parameters["ShadowProjection1"].SetValue(MyGame.ShadowProjections[0]);
                    effect.Parameters["ShadowProjection2"].SetValue(MyGame.ShadowProjections[1]);
                    effect.Parameters["ShadowProjection3"].SetValue(MyGame.ShadowProjections[2]);
                }
                mesh.Draw();
            }
        }
    }
}
