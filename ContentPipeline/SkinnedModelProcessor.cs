// Model processor for skinned models: puts the skeleton and its animations into Model.Tag as SkinningData.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using SkinnedModel;

namespace Gauntlet.ContentPipeline
{
    [ContentProcessor(DisplayName = "Skinned Model - Gauntlet")]
    public class SkinnedModelProcessor : StaticModelProcessor
    {
        /// <summary>
        /// Builds SkinningData from the skeleton first, then calls base.Process, which builds the
        /// model with StaticModelProcessor's materials. The data is attached as the model's Tag.
        /// </summary>
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            BoneContent skeleton = MeshHelper.FindSkeleton(input);
            // FlattenSkeleton lists bones depth-first, so each parent comes before its children.
            // AnimationPlayer relies on this when it composes world poses in index order.
            IList<BoneContent> bones = MeshHelper.FlattenSkeleton(skeleton);
            Dictionary<string, int> boneIndex = new Dictionary<string, int>();
            SkinningData data = new SkinningData();
            data.AnimationClips = new Dictionary<string, AnimationClip>();
            data.BindPose = new QuatTransform[bones.Count];
            data.InverseBindPose = new QuatTransform[bones.Count];
            data.SkeletonHierarchy = new int[bones.Count];
            for (int i = 0; i < bones.Count; i++)
            {
                boneIndex[bones[i].Name] = i;
                // BindPose holds each bone relative to its parent. InverseBindPose inverts the
                // bone's absolute transform, which takes model space into bone space.
                data.BindPose[i] = ToQuatTransform(bones[i].Transform);
                data.InverseBindPose[i] = ToQuatTransform(Matrix.Invert(bones[i].AbsoluteTransform));
                // The root's parent is not a BoneContent, so the cast gives null and IndexOf
                // returns -1.
                data.SkeletonHierarchy[i] = bones.IndexOf(bones[i].Parent as BoneContent);
            }

            foreach (KeyValuePair<string, AnimationContent> animation in skeleton.Animations)
            {
                AnimationClip clip = new AnimationClip();
                clip.Duration = animation.Value.Duration;
                clip.Keyframes = new List<Keyframe>();
                // Channels are matched to bones by name, and a channel for a node outside the
                // skeleton is skipped.
                foreach (KeyValuePair<string, AnimationChannel> channel in animation.Value.Channels)
                    if (boneIndex.TryGetValue(channel.Key, out int bone))
                        foreach (AnimationKeyframe key in channel.Value)
                            clip.Keyframes.Add(new Keyframe { Bone = bone, Time = key.Time, Transform = ToQuatTransform(key.Transform) });
                // Keys from all channels are merged into one time-ordered list, which
                // AnimationPlayer walks forward with a single cursor.
                clip.Keyframes.Sort((a, b) => a.Time.CompareTo(b.Time));
                data.AnimationClips[animation.Key] = clip;
            }

            ModelContent model = base.Process(input, context);
            model.Tag = data;
            return model;
        }

        static QuatTransform ToQuatTransform(Matrix m)
        {
            // Scale is decomposed but dropped, because QuatTransform keeps only rotation and
            // translation.
            m.Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation);
            return new QuatTransform(rotation, translation);
        }
    }
}
