// Plays frame ranges (ANMTBL) of an animation clip and gives the bone poses for skinning.
using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    // A frame range (30 frames a second): plays start to end, then goes on from frame loop, or stops on end if loop is -1.
    public struct ANMTBL
    {
        public float start, end, loop;

        public ANMTBL(float start, float end, float loop)
        {
            this.start = start;
            this.end = end;
            this.loop = loop;
        }
    }

    public class AnimationPlayer
    {
        SkinningData skinningData;
        AnimationClip clip;
        ANMTBL range;
        float frame;
        bool end;
        TimeSpan time;      // time of the local poses
        int keyframe;       // next keyframe to apply
        QuatTransform[] local, world;
        Quaternion[] skinRotations;
        Vector3[] skinTranslations;

        public AnimationPlayer(SkinningData skinningData, bool relative)
        {
            this.skinningData = skinningData;
            int n = skinningData.BindPose.Length;
            local = new QuatTransform[n];
            world = new QuatTransform[n];
            skinRotations = new Quaternion[n];
            skinTranslations = new Vector3[n];
        }

        public void StartClip(AnimationClip clip)
        {
            this.clip = clip;
            Jump(new ANMTBL(0, (float)clip.Duration.TotalSeconds * 30, 0));
        }

        public void FirstJump(ANMTBL tbl)
        {
            Jump(tbl);
        }

        public void Jump(ANMTBL tbl)
        {
            range = tbl;
            frame = tbl.start;
            end = false;
            Update(TimeSpan.Zero, true);
        }

        public bool IsEnd()
        {
            return end;
        }

        public void Update(TimeSpan elapsed, bool relative)
        {
            frame += (float)elapsed.TotalSeconds * 30;
            if (frame >= range.end)
            {
                if (range.loop >= 0)
                    frame = range.loop + (frame - range.end);
                else
                {
                    frame = range.end;
                    end = true;
                }
            }

            // local poses: keyframes up to the current time (from the bind pose when going back)
            TimeSpan t = TimeSpan.FromSeconds(frame / 30.0);
            if (t < time || keyframe == 0)
            {
                skinningData.BindPose.CopyTo(local, 0);
                keyframe = 0;
            }
            time = t;
            while (keyframe < clip.Keyframes.Count && clip.Keyframes[keyframe].Time <= t)
            {
                local[clip.Keyframes[keyframe].Bone] = clip.Keyframes[keyframe].Transform;
                keyframe++;
            }

            // world poses down the hierarchy, then skin poses
            for (int i = 0; i < local.Length; i++)
            {
                int parent = skinningData.SkeletonHierarchy[i];
                world[i] = parent < 0 ? local[i] : local[i].Combine(world[parent]);
                QuatTransform skin = skinningData.InverseBindPose[i].Combine(world[i]);
                skinRotations[i] = skin.Rotation;
                skinTranslations[i] = skin.Translation;
            }
        }

        public Quaternion[] GetSkinRotations()
        {
            return skinRotations;
        }

        public Vector3[] GetSkinTraslations()
        {
            return skinTranslations;
        }

        public QuatTransform[] GetWorldTransforms()
        {
            return world;
        }
    }
}
