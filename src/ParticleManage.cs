/*
 * Keeps a fixed pool of up to 10000 particles and draws them as camera-facing billboards of one
 * model. indexs is a permutation of pool slots whose first ParticleMax entries are the live ones.
 * Add fills the slot named by indexs[ParticleMax] from a template and grows the count; Delete
 * swaps an entry with the last live one and shrinks it, so no particles are allocated after Init.
 * The Add helpers reinitialise the shared template pc for one kind and pass it to Add. Update and
 * Draw both skip particles more than 25 units from the hero, and Init must run before any of them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Gauntlet
{
    static class ParticleManage
    {
        const int PARTICLE_MAX = 10000;
        /// <summary>
        /// A 24-byte vertex layout: position at offset 0, size at 12, Power carried in the first
        /// texture coordinate at 16, and color at 20; the offsets must follow the field sizes 12 +
        /// 4 + 4 + 4.
        /// </summary>
        public struct VertexPositionColorSize
        {
            public Vector3 Position;
            public float PSize;
            public float Power;
            public Color Color;

            public VertexPositionColorSize(Vector3 position, Color color, float psize, float power)
            {
                this.Position = position;
                this.Color = color;
                this.Power = power;
                this.PSize = psize;
            }

            public static readonly VertexElement[] VertexElements =
            new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector3,
                    VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Single,
                    VertexElementUsage.PointSize, 0),
                new VertexElement(16, VertexElementFormat.Single,
                    VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(20, VertexElementFormat.Color,
                    VertexElementUsage.Color, 0)
            };

            public static readonly int SizeInBytes = 24;
        }

        /// <summary>
        /// Pool slots are created once in Init and reused.
        /// </summary>
        static Particle[] particles;
        static int[] indexs;
        public static int ParticleMax;

        /// <summary>
        /// Shared template; Add copies its fields into a pool slot, so it can be reinitialised for
        /// the next particle at once.
        /// </summary>
        static Particle pc;

        static Model model;
        public static VideoPlayer SmokeVideoPlayer;
        public static VideoPlayer FireVideoPlayer;

        public static Video flame_movie, smoke_movie;

        //初期化
        public static void Init()
        {
            ParticleMax = 0;
            particles = new Particle[PARTICLE_MAX];
            for (int i = 0; i < PARTICLE_MAX; i++)
            {
                particles[i] = new Particle();
            }
            indexs = new int[PARTICLE_MAX];
            for (int i = 0; i < PARTICLE_MAX; i++)
            {
                indexs[i] = i;
            }

            pc = new Particle();

            //各パーティクルに共通

            pc.Init(Particle.PARTICLE_KIND.FIRE, new Vector3(0, 0, 0));

            model = Program.game.Content.Load<Model>("fbx\\particle_nm");

            flame_movie = Program.game.Content.Load<Video>("wmv\\fire_movie");
            smoke_movie = Program.game.Content.Load<Video>("wmv\\smoke_movie");

            // Both videos start playing in Init and loop.
            SmokeVideoPlayer = new VideoPlayer();
            SmokeVideoPlayer.Play(smoke_movie);
            SmokeVideoPlayer.IsLooped = true;

            FireVideoPlayer = new VideoPlayer();
            FireVideoPlayer.Play(flame_movie);
            FireVideoPlayer.IsLooped = true;
        }
        //追加する
        public static void Add(ref Particle fg)
        {
            // When the pool is full, new particles are dropped without notice.
            if (ParticleMax >= PARTICLE_MAX)
            {
                return;
            }
            // The slot to fill is whichever one the first free position of indexs names, which
            // after deletions need not be slot ParticleMax.
            int i = indexs[ParticleMax];

            particles[i].kind = fg.kind;
            particles[i].pos = fg.pos;
            particles[i].vpos = fg.vpos;
            particles[i].life = fg.life;

            particles[i].tex = fg.tex;
            particles[i].Techniques = fg.Techniques;

            particles[i].alpha = fg.alpha;
            particles[i].scale = fg.scale;
            ParticleMax++;
        }

        public static void AddExplosion(Vector3 pos)
        {
            for (int i = 0; i < 1; i++)
            {
                pc.Init(Particle.PARTICLE_KIND.FIRE, pos);

                Add(ref pc);
            }
        }

        public static void AddFlame(Vector3 pos)
        {
            // Flame bursts add three particles per call, while the other helpers add one.
            for (int i = 0; i < 3; i++)
            {
                pc.Init(Particle.PARTICLE_KIND.FLAME, pos);

                Add(ref pc);
            }
        }

        public static void AddSmoke(Vector3 pos)
        {
            for (int i = 0; i < 1; i++)
            {
                pc.Init(Particle.PARTICLE_KIND.SMOKE, pos);

                Add(ref pc);
            }

        }

        public static void AddWater(Vector3 pos)
        {
            for (int i = 0; i < 1; i++)
            {
                pc.Init(Particle.PARTICLE_KIND.WATER, pos);

                Add(ref pc);
            }

        }

        public static void AddStaticFlame(Vector3 pos)
        {
            pc.Init(Particle.PARTICLE_KIND.STATIC_FLAME, pos);

                Add(ref pc);
        }

        public static void AddBurn(Vector3 pos)
        {
            pc.Init(Particle.PARTICLE_KIND.BURN, pos);

            Add(ref pc);
        }


        //すべて消す
        public static void DeleteAll()
        {
            // Only the count is reset; slot contents and the order in indexs remain, and later
            // Adds overwrite them.
            ParticleMax = 0;
        }
        public static void Delete(Particle particle)
        {
        }
        //消す
        public static void Delete(int index)
        {
            // Swap-remove: for live indexs [4, 7, 2], Delete(0) gives [2, 7, 4] with a count of 2,
            // so slot 4 becomes the next free one.
            int deleted = indexs[index];
            indexs[index] = indexs[ParticleMax - 1];
            indexs[ParticleMax - 1] = deleted;
            ParticleMax--;
        }
        public static void Deletes()
        {
        }
        //描画
        public static void Draw()
        {
            if (ParticleMax == 0)
            {
                return;
            }
            Particle.PARTICLE_KIND kind = Particle.PARTICLE_KIND.NULL;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["View"].SetValue(MyGame.view);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);

                    // Reset for each effect, so the first particle drawn always sets technique and
                    // texture.
                    kind = Particle.PARTICLE_KIND.NULL;

                    for (int i = 0; i < ParticleMax; i++)
                    {
                        Vector3 dist = particles[indexs[i]].pos - MainGame.Hero.pos;
                        if (dist.Length() > 25)
                        {
                            continue;
                        }

                        Matrix world =
                            Matrix.CreateScale(particles[indexs[i]].scale) *

                            Matrix.CreateRotationZ(particles[indexs[i]].rot.Z) *

                            Matrix.CreateBillboard(
                         particles[indexs[i]].pos,
                         MyGame.cameraPos,
                         Vector3.Up,
                         MyGame.cameraFoward);


                        // Technique and texture are rebound only when the kind differs from the
                        // particle drawn just before, so particles of one kind drawn in a row
                        // reuse the earlier binding.
                        if (kind != particles[indexs[i]].kind)
                        {
                            effect.CurrentTechnique = effect.Techniques[particles[indexs[i]].Techniques];
                            effect.Parameters["Texture"].SetValue(particles[indexs[i]].tex);
                        }

                        // The particle's alpha travels in the M44 element of the world matrix
                        // passed to the effect.
                        world.M44 = particles[indexs[i]].alpha;

                        effect.Parameters["World"].SetValue(world);

                        mesh.Draw();
                        kind = particles[indexs[i]].kind;
                    }
                }
            }
        }


        //基本更新
        public static void Update(GameTime gameTime)
        {
            for (int i = 0; i < ParticleMax; i++)
            {
                Vector3 dist = particles[indexs[i]].pos - MainGame.Hero.pos;
                if (dist.Length() > 25)
                {
                    continue;
                }

                // A true result removes the particle; i is decremented because Delete moved the
                // last live entry into position i, and that entry still needs updating this pass.
                // Far particles are skipped rather than removed, so they keep their state until
                // the hero comes back.
                if (particles[indexs[i]].Update(gameTime) == true)
                {
                    Delete(i);
                    i--;
                }
           }
        }
    }
}
