// Stands in for the Spine runtime's Skeleton, Bone, Slot and Attachment: the state the game sets
// and reads back (skin, colour, flip, attachments). Nothing is drawn; bones and slots are made the
// first time they are looked up by name (there is no skeleton data) and stay at the origin.
using System.Collections.Generic;

namespace Spine
{
    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Bone
    {
        public float worldX;
        public float worldY;

        public Bone(string name)
        {
            Name = name;
            ScaleX = 1f;
            ScaleY = 1f;
        }

        public string Name { get; private set; }

        public float ScaleX { get; set; }

        public float ScaleY { get; set; }

        public float Rotation { get; set; }

        public float WorldRotationX
        {
            get { return Rotation; }
        }
    }

    public class Slot
    {
        public Slot(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public Attachment Attachment { get; set; }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Bone> _bones = new Dictionary<string, Bone>();
        readonly Dictionary<string, Slot> _slots = new Dictionary<string, Slot>();

        public Skeleton(SkeletonData data)
        {
            Data = data;
            Skin = data.DefaultSkin;
            R = G = B = A = 1f;
        }

        public SkeletonData Data { get; private set; }

        public Skin Skin { get; set; }

        public float R { get; set; }

        public float G { get; set; }

        public float B { get; set; }

        public float A { get; set; }

        public bool FlipX { get; set; }

        public void SetSkin(string skinName)
        {
            SetSkin(Data.FindSkin(skinName));
        }

        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
        }

        public void SetToSetupPose()
        {
            SetBonesToSetupPose();
            SetSlotsToSetupPose();
        }

        void SetBonesToSetupPose()
        {
            foreach (Bone bone in _bones.Values)
            {
                bone.Rotation = 0f;
                bone.ScaleX = bone.ScaleY = 1f;
                bone.worldX = bone.worldY = 0f;
            }
        }

        void SetSlotsToSetupPose()
        {
            foreach (Slot slot in _slots.Values)
            {
                slot.Attachment = null;
            }
        }

        public Bone FindBone(string boneName)
        {
            Bone bone;
            if (!_bones.TryGetValue(boneName, out bone))
            {
                bone = new Bone(boneName);
                _bones.Add(boneName, bone);
            }
            return bone;
        }

        public Slot FindSlot(string slotName)
        {
            Slot slot;
            if (!_slots.TryGetValue(slotName, out slot))
            {
                slot = new Slot(slotName);
                _slots.Add(slotName, slot);
            }
            return slot;
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            FindSlot(slotName).Attachment = attachmentName == null ? null : new Attachment(attachmentName);
        }
    }
}
