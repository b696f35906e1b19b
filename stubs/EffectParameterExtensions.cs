/*
 * Stand-in for XNA's EffectParameter.SetValue(Quaternion[]), which MonoGame lacks: hands the
 * rotations on to the effect as four-component values (x, y, z, w).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gauntlet
{
    public static class EffectParameterExtensions
    {
        public static void SetValue(this EffectParameter parameter, Quaternion[] value)
        {
            Vector4[] v = new Vector4[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                v[i] = new Vector4(value[i].X, value[i].Y, value[i].Z, value[i].W);
            }
            parameter.SetValue(v);
        }
    }
}
