/*
 * Emitters built with a position register themselves with PEmitterManage, which holds them for
 * updating; ParticleEmitter then spawns particles only while within 25 units of the hero. Smoke is
 * added every 8th VBlankCnt and water on every update, while the other types emit nothing here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gauntlet
{
    public class PEmitter
    {

        public Vector3 pos;
        public PEmitter next;
        public bool delete_flag;
        public PEmitter(Vector3 pos)
        {
            this.pos = pos;
            delete_flag = false;

            //覚えておく
            PEmitterManage.Add(this);
        }

        /// <summary>
        /// This constructor skips registration, so such an emitter is not added to PEmitterManage
        /// and leaves its fields at their defaults.
        /// </summary>
        public PEmitter()
        {
        }


        public virtual void Update(GameTime gameTime)
        {
        }

    }

    public class ParticleEmitter : PEmitter
    {
        public enum EMITTER_TYPE
        {
            FIRE,
            FLAME,
            SMOKE,
            WATER,
            STATIC_FLAME,
            BURN
        }

        private EMITTER_TYPE type;

        public ParticleEmitter(EMITTER_TYPE type, Vector3 pos)
            : base(pos)
        {
            this.type = type;
        }

        public override void Update(GameTime gameTime)
        {
            if ((pos - MainGame.Hero.pos).Length() > 25.0f)
                return;

            switch (type)
            {
                case EMITTER_TYPE.SMOKE:
                    if (MyGame.VBlankCnt % 8 == 0)
                    {
                        ParticleManage.AddSmoke(pos);
                    }
                    break;


                case EMITTER_TYPE.WATER:

                    ParticleManage.AddWater(pos);

                    break;

            }
        }
    }
}
