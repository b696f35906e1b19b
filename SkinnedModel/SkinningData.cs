// Skeleton and animation data of a skinned model: built by the content pipeline into Model.Tag.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    // A bone pose: rotation then translation (no scale).
    public struct QuatTransform
    {
        public Quaternion Rotation;
        public Vector3 Translation;

        public QuatTransform(Quaternion rotation, Vector3 translation)
        {
            Rotation = rotation;
            Translation = translation;
        }

        // This pose followed by parent's.
        public QuatTransform Combine(QuatTransform parent)
        {
            return new QuatTransform(parent.Rotation * Rotation,
                Vector3.Transform(Translation, parent.Rotation) + parent.Translation);
        }
    }

    // A bone's local pose from a given time on.
    public struct Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public QuatTransform Transform;
    }

    public class AnimationClip
    {
        public TimeSpan Duration;
        public List<Keyframe> Keyframes;    // sorted by time
    }

    public class SkinningData
    {
        public Dictionary<string, AnimationClip> AnimationClips;
        public QuatTransform[] BindPose;            // local pose of each bone
        public QuatTransform[] InverseBindPose;     // model space to bone space
        public int[] SkeletonHierarchy;             // parent index of each bone, -1 for the root
    }
}
